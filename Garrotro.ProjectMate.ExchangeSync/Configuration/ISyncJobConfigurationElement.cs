/*
 * Declares the settings of one sync job: the database connection string, the Exchange version,
 * endpoint and credentials, and the extended-logging switch with the logger config file and logger
 * names.
 */
using System;
using System.Net;

namespace Garrotro.ProjectMate.ExchangeSync.Configuration
{
    /// <summary>
    /// Параметры задания синхронизации, которые читают задание, его журнал и адаптеры
    /// </summary>
    public interface ISyncJobConfigurationElement : INamedElement
    {
        string ConnectionString { get; }
        string ExchangeVersion { get; }
        bool ExtendedLoggingEnabled { get; }
        /// <summary>
        /// SyncJobServiceLogger combines this with IConfig.BaseDirectory, so a relative value
        /// resolves from the program directory.
        /// </summary>
        string ExchangeSyncLoggerConfigFileFullPath { get; }
        string ExchangeSyncLoggerName { get; }
        string ExchangeSyncSysLoggerName { get; }

        Uri GetExchangeWebServiceUri();

        NetworkCredential GetNetworkCredential();
    }
}

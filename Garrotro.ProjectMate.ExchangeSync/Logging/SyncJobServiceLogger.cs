/*
 * Builds the job's log from its configuration: the extended-logging flag, the logger config file
 * path joined to the program directory, and the main and system logger names go to LoggerBase.
 */
using System.IO;
using Garrotro.Adf.Logging;

namespace Garrotro.ProjectMate.ExchangeSync.Logging
{
    /// <summary>
    /// Журнал задания: основной и системный логгеры NLog, заданные в конфигурации задания
    /// </summary>
    public class SyncJobServiceLogger : LoggerBase, IExchangeSyncLogger
    {
        public SyncJobServiceLogger(ISyncJob job, ExternalExceptionLogger externalExceptionLogger, IConfig config)
            : base(job.Configuration.ExtendedLoggingEnabled,
                Path.Combine(config.BaseDirectory, job.Configuration.ExchangeSyncLoggerConfigFileFullPath),
                job.Configuration.ExchangeSyncLoggerName,
                job.Configuration.ExchangeSyncSysLoggerName)
        {
        }
    }
}

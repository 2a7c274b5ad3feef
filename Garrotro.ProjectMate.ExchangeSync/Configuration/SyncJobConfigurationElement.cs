/*
 * Binds one job element of the syncService configuration section to typed properties, each stored
 * in the ConfigurationElement property bag under its attribute name. Absent attributes fall back
 * to the declared defaults: Exchange version, a sync interval and log life of 30, extended logging
 * off, and the logger configuration file and logger name. Two helper methods turn the raw strings
 * into the objects the Exchange adapter needs when it builds its service client: an absolute
 * endpoint URI and network credentials, or null to use the process identity.
 */
using System;
using System.Configuration;
using System.Net;

namespace Garrotro.ProjectMate.ExchangeSync.Configuration
{
    /// <summary>
    /// Задание синхронизации в секции syncService конфигурационного файла службы
    /// </summary>
    public class SyncJobConfigurationElement : ConfigurationElement, ISyncJobConfigurationElement
    {
        /// <summary>
        /// Name is the key that SyncJobConfigurationElementCollection uses to find and remove jobs.
        /// Because it is required, loading the section fails when a job element has no name.
        /// </summary>
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name { get { return (string)this["name"]; } set { this["name"] = value; } }

        [ConfigurationProperty("connectionString")]
        public string ConnectionString { get { return (string)this["connectionString"]; } set { this["connectionString"] = value; } }

        [ConfigurationProperty("exchangeWebServiceUri")]
        public string ExchangeWebServiceUri { get { return (string)this["exchangeWebServiceUri"]; } set { this["exchangeWebServiceUri"] = value; } }

        /// <summary>
        /// ExchangeDataAdapter passes this string to Enum.Parse against the EWS ExchangeVersion
        /// enum. The value must therefore exactly match a member name, with the same case, or
        /// building the adapter throws.
        /// </summary>
        [ConfigurationProperty("exchangeVersion", DefaultValue = "Exchange2010_SP2")]
        public string ExchangeVersion { get { return (string)this["exchangeVersion"]; } set { this["exchangeVersion"] = value; } }

        [ConfigurationProperty("userName")]
        public string UserName { get { return (string)this["userName"]; } set { this["userName"] = value; } }

        [ConfigurationProperty("password")]
        public string Password { get { return (string)this["password"]; } set { this["password"] = value; } }

        [ConfigurationProperty("domain")]
        public string Domain { get { return (string)this["domain"]; } set { this["domain"] = value; } }

        [ConfigurationProperty("syncInterval", DefaultValue = 30)]
        public int SyncInterval { get { return (int)this["syncInterval"]; } set { this["syncInterval"] = value; } }

        [ConfigurationProperty("logMailbox")]
        public string LogMailbox { get { return (string)this["logMailbox"]; } set { this["logMailbox"] = value; } }

        [ConfigurationProperty("adminMailbox")]
        public string AdminMailbox { get { return (string)this["adminMailbox"]; } set { this["adminMailbox"] = value; } }

        [ConfigurationProperty("logLife", DefaultValue = 30)]
        public int LogLife { get { return (int)this["logLife"]; } set { this["logLife"] = value; } }

        [ConfigurationProperty("extendedLoggingEnabled", DefaultValue = false)]
        public bool ExtendedLoggingEnabled { get { return (bool)this["extendedLoggingEnabled"]; } set { this["extendedLoggingEnabled"] = value; } }

        [ConfigurationProperty("exchangeSyncLoggerConfigFileFullPath", DefaultValue = "NLog.config")]
        public string ExchangeSyncLoggerConfigFileFullPath { get { return (string)this["exchangeSyncLoggerConfigFileFullPath"]; } set { this["exchangeSyncLoggerConfigFileFullPath"] = value; } }

        [ConfigurationProperty("exchangeSyncLoggerName", DefaultValue = "ExchangeSync")]
        public string ExchangeSyncLoggerName { get { return (string)this["exchangeSyncLoggerName"]; } set { this["exchangeSyncLoggerName"] = value; } }

        [ConfigurationProperty("exchangeSyncSysLoggerName")]
        public string ExchangeSyncSysLoggerName { get { return (string)this["exchangeSyncSysLoggerName"]; } set { this["exchangeSyncSysLoggerName"] = value; } }

        /// <summary>
        /// Callers get an absolute URI from the configured string.
        /// </summary>
        public Uri GetExchangeWebServiceUri()
        {
            // UriKind.Absolute rejects relative or empty strings with UriFormatException, and a
            // null string throws ArgumentNullException. Because ExchangeDataAdapter calls this in
            // its constructor, a bad exchangeWebServiceUri stops the adapter from being created.
            return new Uri(ExchangeWebServiceUri, UriKind.Absolute);
        }

        /// <summary>
        /// <c>null</c>, если пользователь не задан: тогда используются учётные данные процесса
        /// </summary>
        public NetworkCredential GetNetworkCredential()
        {
            // A user name that is null, empty or whitespace counts as not set. The method then
            // returns null, and ExchangeDataAdapter switches the service to UseDefaultCredentials.
            if (string.IsNullOrWhiteSpace(UserName))
                return null;
            // Only a null or empty domain selects the two-argument constructor, so a whitespace
            // domain is passed through as given. Example: userName "svc" with domain "" gives
            // NetworkCredential("svc", password) with no domain.
            if (string.IsNullOrEmpty(Domain))
                return new NetworkCredential(UserName, Password);
            return new NetworkCredential(UserName, Password, Domain);
        }
    }
}

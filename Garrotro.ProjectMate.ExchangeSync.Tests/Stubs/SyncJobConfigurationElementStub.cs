/*
 * A settable ISyncJobConfigurationElement whose properties are plain auto-properties. Two members
 * compute values. GetExchangeWebServiceUri builds a fixed URI, and GetNetworkCredential builds
 * credentials from UserName, Password and Domain.
 */
using System;
using System.Net;
using Garrotro.ProjectMate.ExchangeSync.Configuration;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.Stubs
{
    public class SyncJobConfigurationElementStub : ISyncJobConfigurationElement
    {
        #region Implementation of INamedElement
        public string Name { get; set; }
        #endregion

        #region Implementation of ISyncJobConfigurationElement
        public int SyncInterval { get; set; }
        public string ConnectionString { get; set; }
        public string LogMailbox { get; set; }
        public string AdminMailbox { get; set; }
        public int LogLife { get; set; }
        public string ExchangeWebServiceUri { get; set; }
        public string ExchangeVersion { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public bool ExtendedLoggingEnabled { get; set; }
        public string ExchangeSyncLoggerConfigFileFullPath { get; set; }
        public string ExchangeSyncLoggerName { get; set; }
        public string ExchangeSyncSysLoggerName { get; set; }

        /// <summary>
        /// Builds the same fixed endpoint on every call; the ExchangeWebServiceUri property is not
        /// read here.
        /// </summary>
        public Uri GetExchangeWebServiceUri()
        {
            return new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
        }

        /// <summary>
        /// A null, empty or whitespace-only UserName gives null rather than a credential.
        /// </summary>
        public NetworkCredential GetNetworkCredential()
        {
            if(!string.IsNullOrWhiteSpace(UserName))
            {
                // Domain is checked with IsNullOrEmpty, not IsNullOrWhiteSpace. With Domain "" the
                // two-argument constructor is used, while a Domain of " " is passed through as a
                // domain.
                if(string.IsNullOrEmpty(Domain))
                {
                    return new NetworkCredential(UserName, Password);
                }
                return new NetworkCredential(UserName, Password, Domain);
            }
            return null;
        }

        public int ExceptionThrottleLimit { get; set; }
        #endregion
    }
}

/*
 * An ISyncJob whose configuration, logger, current user, parameters and both adapters are settable
 * properties. Tests use it to give the sync steps the objects they read, such as the CurrentUser
 * whose CourtMeetingsSyncMode is compared with the global one.
 */
using System;
using Garrotro.ProjectMate.ExchangeSync.Configuration;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.Stubs
{
    public class SyncJobStub : ISyncJob
    {
        #region Constructors
        public SyncJobStub()
        {
        }
        #endregion

        #region ISyncJob Members
        public ISyncJobConfigurationElement Configuration { get; set; }
        public IExchangeSyncLogger Logger { get; set; }
        public User CurrentUser { get; set; }
        public event EventHandler CurrentUserChanged;
        public IServiceParameters ServiceParameters { get; set; }
        public IProjectMateDataAdapter PjmAdapter { get; set; }
        public IExchangeDataAdapter MseAdapter { get; set; }
        #endregion
    }
}

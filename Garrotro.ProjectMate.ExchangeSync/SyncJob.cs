/*
 * Runs the synchronization for every ProjectMate user. Initialize stores the two data adapters and
 * the steps and reads the service parameters. Each Invoke then walks the users, switches Exchange
 * impersonation to each one and runs every step for that user. Steps reach the current user and
 * the adapters through the job, so CurrentUser must be set before they run. The logger is created
 * lazily and handed to the external exception logger, which records step failures.
 */
using System;
using Garrotro.ProjectMate.ExchangeSync.Configuration;
using Garrotro.ProjectMate.ExchangeSync.Logging;
using Microsoft.Exchange.WebServices.Data;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Задание синхронизации: для каждого пользователя ProjectMate выполняет шаги синхронизации
    /// от его имени в Exchange
    /// </summary>
    public class SyncJob : ISyncJob
    {
        protected IExchangeSyncLogger logger;
        private User currentUser;
        private SyncStep[] steps;

        public SyncJob(SyncJobConfigurationElement configuration, IConfig config)
        {
            Configuration = configuration;
            Config = config;
            ExternalExceptionLogger = new ExternalExceptionLogger();
        }

        public ISyncJobConfigurationElement Configuration { get; private set; }

        public IConfig Config { get; private set; }

        public ExternalExceptionLogger ExternalExceptionLogger { get; private set; }

        /// <summary>
        /// Создаётся при первом обращении и передаётся журналу внешних исключений
        /// </summary>
        public virtual IExchangeSyncLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = new SyncJobServiceLogger(this, ExternalExceptionLogger, Config);
                    ExternalExceptionLogger.SetLogger(logger);
                }
                return logger;
            }
        }

        public event EventHandler CurrentUserChanged;

        public User CurrentUser
        {
            get { return currentUser; }
            set
            {
                currentUser = value;
                // Raised on every assignment, even when the same user is set again.
                CurrentUserChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IServiceParameters ServiceParameters { get; private set; }

        public IProjectMateDataAdapter PjmAdapter { get; private set; }

        public IExchangeDataAdapter MseAdapter { get; private set; }

        public void Initialize(IProjectMateDataAdapter pjmAdapter, IExchangeDataAdapter mseAdapter, SyncStep[] steps)
        {
            PjmAdapter = pjmAdapter;
            MseAdapter = mseAdapter;
            this.steps = steps;
            // Initialize must run before Invoke; otherwise Invoke finds PjmAdapter and steps null.
            ServiceParameters = pjmAdapter.GetParameters();
        }

        /// <summary>
        /// Выполняет шаги для каждого пользователя; ошибка шага записывается в журнал и не
        /// останавливает остальные шаги
        /// </summary>
        public virtual void Invoke(object parameters)
        {
            // Repeats the hand-over on every run. This also covers a subclass whose Logger
            // override never reaches the SetLogger call in the base getter.
            ExternalExceptionLogger.SetLogger(Logger);
            foreach (User user in PjmAdapter.GetUsers())
            {
                CurrentUser = user;
                // A user whom Exchange refuses is skipped and no step runs for them. Any other
                // exception from Impersonate, such as failed authentication, leaves Invoke and
                // stops the remaining users.
                if (!Impersonate())
                    continue;

                foreach (SyncStep step in steps)
                {
                    try
                    {
                        step.Run();
                    }
                    catch (Exception ex)
                    {
                        ExternalExceptionLogger.Log(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Переключает службу Exchange на почтовый ящик текущего пользователя;
        /// <c>false</c>, если Exchange отказал
        /// </summary>
        protected bool Impersonate()
        {
            MseAdapter.Service.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, CurrentUser.SmtpAddress);
            try
            {
                // A one-folder search is a cheap call that makes Exchange check the impersonation;
                // only whether it throws matters.
                MseAdapter.Service.FindFolders(WellKnownFolderName.MsgFolderRoot, new FolderView(1));
                return true;
            }
            catch (ServiceResponseException ex)
            {
                Logger.LogError(ex, string.Format("Exchange refused to impersonate {0}", CurrentUser.SmtpAddress));
                return false;
            }
        }
    }
}

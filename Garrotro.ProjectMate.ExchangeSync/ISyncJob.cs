/*
 * Exposes what steps and adapters take from a running job: configuration, logger, current user
 * with its change event, service parameters, and both data adapters.
 */
using System;
using Garrotro.ProjectMate.ExchangeSync.Configuration;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Задание синхронизации, как его видят шаги и адаптеры
    /// </summary>
    public interface ISyncJob
    {
        ISyncJobConfigurationElement Configuration { get; }
        IExchangeSyncLogger Logger { get; }
        User CurrentUser { get; }
        event EventHandler CurrentUserChanged;
        IServiceParameters ServiceParameters { get; }
        IProjectMateDataAdapter PjmAdapter { get; }
        IExchangeDataAdapter MseAdapter { get; }
    }
}

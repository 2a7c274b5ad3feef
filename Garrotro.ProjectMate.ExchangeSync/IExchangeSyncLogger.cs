using Garrotro.Adf.Logging;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Журнал задания синхронизации
    /// </summary>
    public interface IExchangeSyncLogger : ILogger
    {
    }
}

using System;
using Garrotro.Adf.Logging;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Записывает исключения, пойманные вне шагов синхронизации, через журнал задания
    /// </summary>
    public class ExternalExceptionLogger
    {
        private ILogger logger;

        public void SetLogger(ILogger logger)
        {
            this.logger = logger;
        }

        public void Log(Exception ex)
        {
            logger.LogError(ex);
        }
    }
}

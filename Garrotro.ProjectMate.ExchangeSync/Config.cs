using System;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Параметры среды, в которой выполняется задание
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// Каталог программы: относительные пути конфигурации отсчитываются от него
        /// </summary>
        string BaseDirectory { get; }
    }

    public class Config : IConfig
    {
        public string BaseDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}

using System.Xml.Linq;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Шаг синхронизации, выполняемый заданием для текущего пользователя
    /// </summary>
    public abstract class SyncStep
    {
        protected SyncStep(ISyncJob job)
        {
            Job = job;
        }

        protected ISyncJob Job { get; private set; }

        protected IProjectMateDataAdapter PjmAdapter { get { return Job.PjmAdapter; } }

        protected IExchangeDataAdapter MseAdapter { get { return Job.MseAdapter; } }

        public abstract void Run();

        /// <summary>
        /// Объект ProjectMate изменён, если его версия отличается от копии, сохранённой в связи
        /// </summary>
        protected static bool PjmItemHasChanged(ProjectMateItem pjmItem, IExchangeLink link)
        {
            return pjmItem.RowVersion != (long)XElement.Parse(link.Data).Element("RowVersion");
        }
    }
}

using System.IO;
using System.Xml.Serialization;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Объект ProjectMate, связываемый с объектом Exchange
    /// </summary>
    public abstract class ProjectMateItem
    {
        public int Id { get; set; }

        /// <summary>
        /// Версия строки: меняется при каждом изменении объекта в ProjectMate
        /// </summary>
        public long RowVersion { get; set; }

        /// <summary>
        /// Вид объекта, под которым хранятся его связи с Exchange
        /// </summary>
        public abstract string ClassName { get; }

        /// <summary>
        /// Копия объекта, которая хранится в связи с Exchange
        /// </summary>
        public virtual string ToXml()
        {
            return Serialize(this);
        }

        internal static string Serialize(object item)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(item.GetType()).Serialize(writer, item);
                return writer.ToString();
            }
        }
    }
}

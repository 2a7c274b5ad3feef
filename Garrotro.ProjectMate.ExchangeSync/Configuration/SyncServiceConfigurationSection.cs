/*
 * Declares the syncService section, whose jobs element holds the job entries. Each entry becomes a
 * SyncJobConfigurationElement keyed by its name. The collection class wraps
 * ConfigurationElementCollection's base methods to give typed indexing, creation, adding, removing
 * and lookup by job name.
 */
using System.Configuration;

namespace Garrotro.ProjectMate.ExchangeSync.Configuration
{
    /// <summary>
    /// Секция syncService: список заданий синхронизации
    /// </summary>
    public class SyncServiceConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("jobs", IsDefaultCollection = false)]
        public SyncJobConfigurationElementCollection Jobs
        {
            get { return (SyncJobConfigurationElementCollection)this["jobs"]; }
        }
    }

    /// <summary>
    /// AddItemName makes the child elements inside jobs be written as "job" instead of the default
    /// "add".
    /// </summary>
    [ConfigurationCollection(typeof(SyncJobConfigurationElement), AddItemName = "job")]
    public class SyncJobConfigurationElementCollection : ConfigurationElementCollection
    {
        public SyncJobConfigurationElement this[int index]
        {
            get { return (SyncJobConfigurationElement)BaseGet(index); }
        }

        /// <summary>
        /// Returns a new element that is not yet part of the collection. Pass it to Add to include
        /// it.
        /// </summary>
        public SyncJobConfigurationElement CreateElement()
        {
            return (SyncJobConfigurationElement)CreateNewElement();
        }

        public void Add(SyncJobConfigurationElement element)
        {
            BaseAdd(element);
        }

        public void Remove(SyncJobConfigurationElement element)
        {
            // Removal goes by key, so it removes whichever stored job has the same Name as the
            // element passed in.
            BaseRemove(GetElementKey(element));
        }

        public bool Contains(string name)
        {
            // BaseGet(object) looks the job up by its Name key. The result is false when no job
            // has that name.
            return BaseGet(name) != null;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new SyncJobConfigurationElement();
        }

        /// <summary>
        /// Name is the key behind BaseAdd, BaseRemove and BaseGet(name), which ties Contains and
        /// Remove to the job name.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((SyncJobConfigurationElement)element).Name;
        }
    }
}

// Stand-in for the Exchange server behind the Exchange Web Services API stand-in: a mailbox store kept
// in one XML file (mailboxes with display names, primary and alias addresses, the password of the
// account and its calendar items). The file is the setting EWS_STUB_STORE; when it does not exist it
// starts as a copy of mailboxes.xml beside this assembly, so the tracked seed is never changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Microsoft.Exchange.WebServices.Data
{
    [XmlRoot("store")]
    public class MailboxStore
    {
        private static readonly object sync = new object();

        [XmlAttribute("version")] public string Version { get; set; }
        [XmlAttribute("nextId")] public int NextId { get; set; }
        [XmlElement("mailbox")] public List<StoredMailbox> Mailboxes { get; set; } = new List<StoredMailbox>();

        public static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("EWS_STUB_STORE")
                    ?? Path.Combine(Path.GetTempPath(), "ews-stub-store.xml");
            }
        }

        /// <summary>Runs an action on the store's contents, writing them back when asked to.</summary>
        internal static T Use<T>(Func<MailboxStore, T> action, bool write)
        {
            lock (sync)
            {
                var serializer = new XmlSerializer(typeof(MailboxStore));
                if (!File.Exists(FilePath))
                    File.Copy(Path.Combine(Path.GetDirectoryName(typeof(MailboxStore).Assembly.Location), "mailboxes.xml"), FilePath);
                MailboxStore store;
                using (var stream = File.OpenRead(FilePath))
                    store = (MailboxStore)serializer.Deserialize(stream);
                var result = action(store);
                if (write)
                    using (var stream = File.Create(FilePath))
                        serializer.Serialize(stream, store);
                return result;
            }
        }

        internal StoredMailbox Find(string address)
        {
            return Mailboxes.Find(m => m.Has(address));
        }
    }

    public class StoredMailbox
    {
        [XmlAttribute("name")] public string Name { get; set; }
        [XmlAttribute("address")] public string Address { get; set; }
        [XmlAttribute("password")] public string Password { get; set; }
        [XmlAttribute("changes")] public int Changes { get; set; }
        [XmlElement("alias")] public List<string> Aliases { get; set; } = new List<string>();
        [XmlElement("item")] public List<StoredItem> Items { get; set; } = new List<StoredItem>();

        internal bool Has(string address)
        {
            return string.Equals(Address, address, StringComparison.OrdinalIgnoreCase)
                || Aliases.Exists(a => string.Equals(a, address, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class StoredItem
    {
        [XmlAttribute("id")] public string Id { get; set; }
        [XmlAttribute("subject")] public string Subject { get; set; }
        [XmlAttribute("start")] public DateTime Start { get; set; }
        [XmlAttribute("end")] public DateTime End { get; set; }
        [XmlAttribute("location")] public string Location { get; set; }
        [XmlAttribute("importance")] public Importance Importance { get; set; }
        [XmlAttribute("reminder")] public int ReminderMinutesBeforeStart { get; set; }
        [XmlAttribute("reminderSet")] public bool IsReminderSet { get; set; }
        [XmlAttribute("modified")] public DateTime Modified { get; set; }
        [XmlElement("body")] public string Body { get; set; }
        [XmlElement("attendee")] public List<string> Attendees { get; set; } = new List<string>();
    }
}

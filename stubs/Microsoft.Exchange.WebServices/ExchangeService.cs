// Stand-in for the Exchange Web Services API's ExchangeService and Appointment: each call checks the
// credentials against the mailbox store, acts on the impersonated (or the connecting) mailbox and
// fails as the API does for a wrong password, an unknown mailbox, a missing item or no name to resolve.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        public ExchangeVersion RequestedServerVersion { get; private set; }
        public Uri Url { get; set; }
        public ExchangeCredentials Credentials { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public ImpersonatedUserId ImpersonatedUserId { get; set; }
        public ExchangeServerInfo ServerInfo { get; private set; }

        /// <summary>Authenticates, picks the mailbox the call acts on and runs the action on it.</summary>
        internal T Call<T>(Func<MailboxStore, StoredMailbox, T> action, bool write = false)
        {
            return MailboxStore.Use(store =>
            {
                var credential = UseDefaultCredentials || Credentials == null ? null : Credentials.Credential;
                var account = credential == null ? null : store.Mailboxes.Find(m => m.Password == credential.Password
                    && (m.Has(credential.UserName) || m.Address.StartsWith(credential.UserName + "@", StringComparison.OrdinalIgnoreCase)));
                if (account == null)
                    throw new ServiceRequestException("The request failed. The remote server returned an error: (401) Unauthorized.");
                ServerInfo = new ExchangeServerInfo { VersionString = store.Version };
                var mailbox = ImpersonatedUserId == null ? account : store.Find(ImpersonatedUserId.Id);
                if (mailbox == null)
                    throw new ServiceResponseException(ServiceError.ErrorNonExistentMailbox, "The SMTP address has no mailbox associated with it.");
                return action(store, mailbox);
            }, write);
        }

        public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails)
        {
            if (string.IsNullOrEmpty(nameToResolve))
                throw new ArgumentException("The name to resolve is required.", "nameToResolve");
            return Call((store, mailbox) =>
            {
                var result = new NameResolutionCollection();
                foreach (var found in store.Mailboxes.Where(m => m.Has(nameToResolve)
                    || m.Name.StartsWith(nameToResolve, StringComparison.OrdinalIgnoreCase)))
                {
                    var contact = new Contact();
                    var addresses = new[] { found.Address }.Concat(found.Aliases).Take(3).ToList();
                    for (int i = 0; returnContactDetails && i < addresses.Count; i++)
                        contact.EmailAddresses[(EmailAddressKey)i] = new EmailAddress(null, addresses[i], i == 0 ? "SMTP" : "smtp");
                    result.Add(new NameResolution { Mailbox = new EmailAddress(found.Name, found.Address, "SMTP"), Contact = contact });
                }
                return result;
            });
        }

        public FindFoldersResults FindFolders(WellKnownFolderName parentFolderName, FolderView view)
        {
            // This stub always returns one folder named Calendar and ignores parentFolderName and
            // view; EWS returns the parent folder's real subfolders, limited by the view.
            return Call((store, mailbox) =>
            {
                var result = new FindFoldersResults();
                result.Folders.Add(new Folder { DisplayName = WellKnownFolderName.Calendar.ToString() });
                return result;
            });
        }

        public FindItemsResults<Appointment> FindAppointments(WellKnownFolderName parentFolderName, CalendarView calendarView)
        {
            // parentFolderName is ignored here, and every overlapping item in the mailbox is
            // returned; EWS searches only the named folder.
            return Call((store, mailbox) =>
            {
                var result = new FindItemsResults<Appointment>();
                foreach (var item in mailbox.Items.Where(i => i.End > calendarView.StartDate && i.Start < calendarView.EndDate))
                    result.Items.Add(new Appointment(this, item));
                return result;
            });
        }

        /// <summary>The sync state is the calendar's change count; every item is a change when it moved on.</summary>
        public ChangeCollection<ItemChange> SyncFolderItems(FolderId syncFolderId, PropertySet propertySet,
            IEnumerable<ItemId> ignoredItemIds, int maxChangesReturned, SyncFolderItemsScope syncScope, string syncState)
        {
            return Call((store, mailbox) =>
            {
                var result = new ChangeCollection<ItemChange> { SyncState = mailbox.Changes.ToString() };
                // EWS reports only the items created, changed or deleted since syncState. This
                // stub instead reports up to maxChangesReturned stored items, all as changes,
                // whenever the state differs, and ignores the folder, property set, ignored ids
                // and scope.
                if (syncState != result.SyncState)
                    foreach (var item in mailbox.Items.Take(maxChangesReturned))
                        result.Add(new ItemChange { ItemId = new ItemId(item.Id) });
                return result;
            });
        }
    }

    public class Appointment
    {
        private readonly ExchangeService service;

        public Appointment(ExchangeService service)
        {
            this.service = service;
            RequiredAttendees = new AttendeeCollection();
        }

        internal Appointment(ExchangeService service, StoredItem item) : this(service)
        {
            Id = new ItemId(item.Id);
            Subject = item.Subject;
            Body = item.Body;
            Start = item.Start;
            End = item.End;
            Location = item.Location;
            Importance = item.Importance;
            ReminderMinutesBeforeStart = item.ReminderMinutesBeforeStart;
            IsReminderSet = item.IsReminderSet;
            LastModifiedTime = item.Modified;
            foreach (var attendee in item.Attendees)
                RequiredAttendees.Add(attendee);
        }

        public ItemId Id { get; private set; }
        public string Subject { get; set; }
        public MessageBody Body { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Location { get; set; }
        public Importance Importance { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public bool IsReminderSet { get; set; }
        public AttendeeCollection RequiredAttendees { get; private set; }
        public DateTime LastModifiedTime { get; private set; }

        public static Appointment Bind(ExchangeService service, ItemId id)
        {
            return service.Call((store, mailbox) => new Appointment(service, Find(mailbox, id)));
        }

        private static StoredItem Find(StoredMailbox mailbox, ItemId id)
        {
            var item = mailbox.Items.Find(i => id != null && i.Id == id.UniqueId);
            if (item == null)
                throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
            return item;
        }

        public void Save(SendInvitationsMode sendInvitationsMode)
        {
            // sendInvitationsMode is ignored here, so no invitation is ever sent, unlike EWS when
            // asked to send them.
            service.Call((store, mailbox) =>
            {
                var item = new StoredItem { Id = "AAMk" + (++store.NextId) };
                mailbox.Items.Add(item);
                return Store(mailbox, item);
            }, true);
        }

        public void Update(ConflictResolutionMode conflictResolutionMode)
        {
            service.Call((store, mailbox) => Store(mailbox, Find(mailbox, Id)), true);
        }

        public void Delete(DeleteMode deleteMode)
        {
            // deleteMode is ignored: the item is always removed outright, whereas EWS can move it
            // to Deleted Items.
            service.Call((store, mailbox) => mailbox.Changes += mailbox.Items.Remove(Find(mailbox, Id)) ? 1 : 0, true);
        }

        private bool Store(StoredMailbox mailbox, StoredItem item)
        {
            item.Subject = Subject;
            item.Body = Body == null ? null : Body.Text;
            item.Start = Start;
            item.End = End;
            item.Location = Location;
            item.Importance = Importance;
            item.ReminderMinutesBeforeStart = ReminderMinutesBeforeStart;
            item.IsReminderSet = IsReminderSet;
            item.Attendees = RequiredAttendees.Select(a => a.Address).ToList();
            // The store keeps whole seconds, so a reloaded item compares equal to this one.
            var now = DateTime.UtcNow;
            item.Modified = LastModifiedTime = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            Id = new ItemId(item.Id);
            mailbox.Changes++;
            return true;
        }
    }
}

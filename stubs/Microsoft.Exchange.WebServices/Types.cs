// Stand-in for the Exchange Web Services managed API (Microsoft.Exchange.WebServices.Data), which the
// registry here does not serve: only the members this project calls, with that API's names, backed by
// the mailbox store of MailboxStore.cs instead of an Exchange server.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2 }
    public enum ConnectingIdType { PrincipalName, SID, SmtpAddress }
    public enum ResolveNameSearchLocation { DirectoryOnly, DirectoryThenContacts, ContactsOnly, ContactsThenDirectory }
    public enum EmailAddressKey { EmailAddress1, EmailAddress2, EmailAddress3 }
    public enum WellKnownFolderName { Calendar, MsgFolderRoot }
    public enum Importance { Low, Normal, High }
    public enum SendInvitationsMode { SendToNone, SendOnlyToAll, SendToAllAndSaveCopy }
    public enum SendInvitationsOrCancellationsMode { SendToNone, SendOnlyToAll, SendOnlyToChanged, SendToAllAndSaveCopy, SendToChangedAndSaveCopy }
    public enum ConflictResolutionMode { NeverOverwrite, AutoResolve, AlwaysOverwrite }
    public enum DeleteMode { HardDelete, SoftDelete, MoveToDeletedItems }
    public enum SyncFolderItemsScope { NormalItems, NormalAndAssociatedItems }
    public enum ServiceError { ErrorItemNotFound, ErrorNonExistentMailbox }

    public class ExchangeCredentials
    {
        internal NetworkCredential Credential { get; private set; }

        /// <summary>
        /// The conversion keeps the NetworkCredential in this class itself, whereas in the real API
        /// ExchangeCredentials is abstract and the conversion returns a WebCredentials wrapping it.
        /// </summary>
        public static implicit operator ExchangeCredentials(NetworkCredential credential)
        {
            return new ExchangeCredentials { Credential = credential };
        }
    }

    public class ImpersonatedUserId
    {
        public ImpersonatedUserId(ConnectingIdType idType, string id)
        {
            IdType = idType;
            Id = id;
        }

        public ConnectingIdType IdType { get; set; }
        public string Id { get; set; }
    }

    public class ExchangeServerInfo
    {
        public string VersionString { get; internal set; }
    }

    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : base(message) { }
    }

    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(ServiceError errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ServiceError ErrorCode { get; private set; }
    }

    public class EmailAddress
    {
        public EmailAddress() { }
        public EmailAddress(string smtpAddress) { Address = smtpAddress; }
        public EmailAddress(string name, string address, string routingType)
        {
            Name = name;
            Address = address;
            RoutingType = routingType;
        }

        public string Name { get; set; }
        public string Address { get; set; }
        public string RoutingType { get; set; }

        public static implicit operator EmailAddress(string smtpAddress)
        {
            return new EmailAddress(smtpAddress);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(RoutingType) ? Address : RoutingType + ":" + Address;
        }
    }

    public class Attendee : EmailAddress
    {
        public Attendee(string smtpAddress) : base(smtpAddress) { }
    }

    public class AttendeeCollection : Collection<Attendee>
    {
        public Attendee Add(string smtpAddress)
        {
            var attendee = new Attendee(smtpAddress);
            Add(attendee);
            return attendee;
        }
    }

    public class EmailAddressDictionary : Dictionary<EmailAddressKey, EmailAddress> { }

    public class Contact
    {
        public EmailAddressDictionary EmailAddresses { get; } = new EmailAddressDictionary();
    }

    public class NameResolution
    {
        public EmailAddress Mailbox { get; internal set; }
        public Contact Contact { get; internal set; }
    }

    public class NameResolutionCollection : Collection<NameResolution> { }

    public class MessageBody
    {
        public string Text { get; set; }

        public static implicit operator MessageBody(string text)
        {
            return new MessageBody { Text = text };
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public class ItemId
    {
        public ItemId(string uniqueId) { UniqueId = uniqueId; }
        public string UniqueId { get; private set; }
    }

    public class FolderId
    {
        public FolderId(WellKnownFolderName folderName) { FolderName = folderName; }
        public WellKnownFolderName FolderName { get; private set; }
    }

    public class PropertySet
    {
        /// <summary>
        /// IdOnly is an empty object here with nothing that marks it as id-only, unlike the real
        /// property set, which carries the IdOnly base shape.
        /// </summary>
        public static readonly PropertySet IdOnly = new PropertySet();
    }

    public class FolderView
    {
        public FolderView(int pageSize) { PageSize = pageSize; }
        public int PageSize { get; private set; }
    }

    public class CalendarView
    {
        public CalendarView(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
    }

    public class Folder
    {
        public string DisplayName { get; internal set; }
    }

    public class FindFoldersResults
    {
        public Collection<Folder> Folders { get; } = new Collection<Folder>();
        /// <summary>
        /// TotalCount counts only the folders held in this result, whereas the real property
        /// reports the server's total of matches, which can exceed one page.
        /// </summary>
        public int TotalCount { get { return Folders.Count; } }
    }

    public class FindItemsResults<TItem> : IEnumerable<TItem>
    {
        public Collection<TItem> Items { get; } = new Collection<TItem>();
        /// <summary>
        /// As with folders, TotalCount is the number of items in this result rather than the
        /// server's total of matching items.
        /// </summary>
        public int TotalCount { get { return Items.Count; } }
        public IEnumerator<TItem> GetEnumerator() { return Items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ItemChange
    {
        public ItemId ItemId { get; internal set; }
    }

    public class ChangeCollection<TChange> : Collection<TChange>
    {
        public string SyncState { get; internal set; }
    }
}

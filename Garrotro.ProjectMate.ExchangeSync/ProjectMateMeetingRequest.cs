/*
 * Describes a ProjectMate meeting request in two layers: a plain data object, which the sync code
 * sees through an interface, and a ProjectMateItem wrapper that reads every value from that
 * object. The wrapper copies Id and RowVersion into the base class when it is built and passes
 * ToXml to the data object. The copy stored with an Exchange link is therefore the data object's
 * own XML, and its RowVersion element is what SyncStep.PjmItemHasChanged compares. Attendees are
 * kept beside the XML, as a collection of name and address pairs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Exchange.WebServices.Data;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Данные приглашения на встречу, как их читает синхронизация
    /// </summary>
    public interface IProjectMateMeetingRequestInternal
    {
        int Id { get; }
        long RowVersion { get; }
        string FileAs { get; }
        string Comments { get; }
        DateTime? Reminder { get; }
        int ReminderMinutesBeforeStart { get; }
        DateTime Start { get; }
        DateTime End { get; }
        Importance Importance { get; }
        string Location { get; }
        IAttendeeCollection Attendees { get; }

        string ToXml();
    }

    /// <summary>
    /// Приглашение на встречу, прочитанное из ProjectMate
    /// </summary>
    public class ProjectMateMeetingRequestInternal : IProjectMateMeetingRequestInternal
    {
        public int Id { get; set; }
        public long RowVersion { get; set; }
        public string FileAs { get; set; }
        public string Comments { get; set; }
        public DateTime? Reminder { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public Importance Importance { get; set; }
        public string Location { get; set; }

        /// <summary>
        /// XmlSerializer cannot serialize a property typed as an interface, so ToXml would throw
        /// without this attribute; as a result, the stored copy holds no attendees. The initializer
        /// makes a new object start with an empty list rather than null.
        /// </summary>
        [XmlIgnore]
        public IAttendeeCollection Attendees { get; set; } = new CommonAttendeeCollection();

        public string ToXml()
        {
            return ProjectMateItem.Serialize(this);
        }
    }

    /// <summary>
    /// Приглашение на встречу ProjectMate
    /// </summary>
    public class ProjectMateMeetingRequest : ProjectMateItem
    {
        public const string MeetingRequestClassName = "MeetingRequest";

        private readonly IProjectMateMeetingRequestInternal data;

        public ProjectMateMeetingRequest(IProjectMateMeetingRequestInternal data)
        {
            this.data = data;
            // Only Id and RowVersion are copied, and only here. The other properties read through
            // to data on every call, so a later change to data's RowVersion does not reach the
            // base class.
            Id = data.Id;
            RowVersion = data.RowVersion;
        }

        public override string ClassName { get { return MeetingRequestClassName; } }

        public string FileAs { get { return data.FileAs; } }
        public string Comments { get { return data.Comments; } }
        public DateTime? Reminder { get { return data.Reminder; } }
        public int ReminderMinutesBeforeStart { get { return data.ReminderMinutesBeforeStart; } }
        public DateTime Start { get { return data.Start; } }
        public DateTime End { get { return data.End; } }
        public Importance Importance { get { return data.Importance; } }
        public string Location { get { return data.Location; } }
        public IAttendeeCollection Attendees { get { return data.Attendees; } }

        public override string ToXml()
        {
            return data.ToXml();
        }
    }

    /// <summary>
    /// Участник встречи
    /// </summary>
    public class CommonAttendee
    {
        public string Name { get; set; }
        public string Email { get; set; }
    }

    public interface IAttendeeCollection : IEnumerable<CommonAttendee>
    {
    }

    public class CommonAttendeeCollection : List<CommonAttendee>, IAttendeeCollection
    {
    }

    /// <summary>
    /// Категории приглашения
    /// </summary>
    public interface ICategoryList
    {
    }
}

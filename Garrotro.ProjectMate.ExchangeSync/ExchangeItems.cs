/*
 * Wraps EWS Appointment objects as calendar items for syncing. The base class exposes the Exchange
 * id, last-modified time and subject, and saves or deletes the appointment. The court meeting and
 * meeting request subclasses copy fields from ProjectMate objects into the appointment. The court
 * meeting also copies its start and end back. ExchangeLink records one pairing: the ProjectMate id
 * and class, the Exchange id, a snapshot of the ProjectMate item, and the Exchange modified time
 * at the last sync.
 */
using System;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Элемент календаря Exchange
    /// </summary>
    public abstract class ExchangeItem
    {
        protected ExchangeItem(Appointment native)
        {
            Native = native;
        }

        /// <summary>
        /// Builds an unsaved appointment bound to the service. Its Id stays null until Save, so
        /// ExchangeId returns null until then.
        /// </summary>
        protected ExchangeItem(ExchangeService service)
            : this(new Appointment(service))
        {
        }

        protected Appointment Native { get; private set; }

        public string ExchangeId { get { return Native.Id == null ? null : Native.Id.UniqueId; } }

        /// <summary>
        /// The sync steps compare this value with ExchangeLink.SyncTime to decide whether the
        /// Exchange side changed.
        /// </summary>
        public DateTime Modified { get { return Native.LastModifiedTime; } }

        public string Subject { get { return Native.Subject; } }

        internal void Save(SendInvitationsMode mode)
        {
            Native.Save(mode);
        }

        internal void Delete()
        {
            // MoveToDeletedItems puts the appointment in the user's Deleted Items folder.
            Native.Delete(DeleteMode.MoveToDeletedItems);
        }
    }

    /// <summary>
    /// Судебное заседание в календаре Exchange, как его видят шаги синхронизации
    /// </summary>
    public interface IExchangeCourtMeeting
    {
        string ExchangeId { get; }
        DateTime Modified { get; }

        /// <summary>
        /// Переносит заседание ProjectMate в Exchange и сохраняет элемент
        /// </summary>
        void UpdateFromPjmItem(ProjectMateCourtMeeting pjmItem);

        /// <summary>
        /// Переносит изменения, сделанные в Exchange, в заседание ProjectMate
        /// </summary>
        void UpdatePjmItem(ProjectMateCourtMeeting pjmItem);
    }

    public class ExchangeCourtMeeting : ExchangeItem, IExchangeCourtMeeting
    {
        public ExchangeCourtMeeting(Appointment native) : base(native)
        {
        }

        public ExchangeCourtMeeting(ExchangeService service) : base(service)
        {
        }

        /// <summary>
        /// Sets only local appointment properties. Nothing reaches Exchange until Save or Update is
        /// called. The subject and body come from the meeting's computed FileAs and Comments.
        /// </summary>
        internal void Fill(ProjectMateCourtMeeting pjmItem)
        {
            Native.Subject = pjmItem.FileAs;
            Native.Body = pjmItem.Comments;
            Native.Start = pjmItem.Start;
            Native.End = pjmItem.End;
            Native.Location = pjmItem.CourtInstitution;
        }

        public void UpdateFromPjmItem(ProjectMateCourtMeeting pjmItem)
        {
            Fill(pjmItem);
            // AlwaysOverwrite replaces the server copy even if it changed after being loaded.
            Native.Update(ConflictResolutionMode.AlwaysOverwrite);
        }

        /// <summary>
        /// Only Start and End flow back to ProjectMate. Edits made in Exchange to the subject, body
        /// or location are not copied.
        /// </summary>
        public void UpdatePjmItem(ProjectMateCourtMeeting pjmItem)
        {
            pjmItem.Start = Native.Start;
            pjmItem.End = Native.End;
        }
    }

    /// <summary>
    /// Приглашение на встречу в календаре Exchange
    /// </summary>
    public class ExchangeMeetingRequest : ExchangeItem
    {
        public ExchangeMeetingRequest(Appointment native) : base(native)
        {
        }

        public ExchangeMeetingRequest(ExchangeService service) : base(service)
        {
        }

        internal void Fill(ProjectMateMeetingRequest pjmItem)
        {
            Native.Subject = pjmItem.FileAs;
            Native.Body = pjmItem.Comments;
            Native.Start = pjmItem.Start;
            Native.End = pjmItem.End;
            Native.Location = pjmItem.Location;
            Native.Importance = pjmItem.Importance;
            // The reminder flag depends only on whether a reminder date exists. The minutes are
            // copied whether or not the flag is set.
            Native.IsReminderSet = pjmItem.Reminder.HasValue;
            Native.ReminderMinutesBeforeStart = pjmItem.ReminderMinutesBeforeStart;
            // Clearing first makes the attendee list match ProjectMate exactly, so attendees
            // removed there are also removed from the appointment.
            Native.RequiredAttendees.Clear();
            foreach (string email in pjmItem.Attendees.Select(a => a.Email))
                Native.RequiredAttendees.Add(email);
        }

        public void UpdateFromPjmItem(ProjectMateMeetingRequest pjmItem)
        {
            Fill(pjmItem);
            Native.Update(ConflictResolutionMode.AlwaysOverwrite);
        }
    }

    /// <summary>
    /// Связь объекта ProjectMate с элементом Exchange
    /// </summary>
    public interface IExchangeLink
    {
        int Id { get; }
        string ExchangeID { get; }
        string ClassName { get; }

        /// <summary>
        /// Копия объекта ProjectMate на момент последней синхронизации
        /// </summary>
        string Data { get; }

        /// <summary>
        /// Время изменения элемента Exchange на момент последней синхронизации
        /// </summary>
        DateTime SyncTime { get; }
    }

    /// <summary>
    /// A mutable class, because ProjectMateDataAdapter.SaveExchangeLink fills in every field before
    /// writing the link to the database.
    /// </summary>
    public class ExchangeLink : IExchangeLink
    {
        public int Id { get; set; }
        public string ExchangeID { get; set; }
        public string ClassName { get; set; }
        public string Data { get; set; }
        public DateTime SyncTime { get; set; }
    }
}

/*
 * A plain property holder implementing IProjectMateMeetingRequestInternal, so the diagnostic job
 * can build a meeting request in memory and wrap it in ProjectMateMeetingRequest. Every property
 * except Categories is a settable auto-property with no validation.
 */
using Garrotro.ProjectMate.ExchangeSync;
using Microsoft.Exchange.WebServices.Data;
using System;

namespace Garrotro.ProjectMate.ExchangeDiagnosticTool
{
    internal class ProjectMateMeetingRequestInternalDebug : IProjectMateMeetingRequestInternal
    {
        public int Id
        {
            get; set;
        }

        public MeetingRequestState State
        {
            get; set;
        }

        public long RowVersion
        {
            get; set;
        }

        public string FileAs
        {
            get; set;
        }

        public string Comments
        {
            get; set;
        }

        /// <summary>
        /// Has no setter and is never assigned in this class, so it reads as null.
        /// </summary>
        public ICategoryList Categories
        {
            get;
        }

        public DateTime? Reminder
        {
            get; set;
        }

        public int ReminderMinutesBeforeStart
        {
            get; set;
        }

        public DateTime Start
        {
            get; set;
        }

        public DateTime End
        {
            get; set;
        }

        public TimeSpan Duration
        {
            get; set;
        }

        public Importance Importance
        {
            get; set;
        }

        public string Location
        {
            get; set;
        }

        public CommonAttendee Organizer
        {
            get; set;
        }

        public bool IsOrganizer
        {
            get; set;
        }

        public IAttendeeCollection Attendees
        {
            get; set;
        }

        public DateTime Created
        {
            get; set;
        }

        public DateTime Modified
        {
            get; set;
        }

        public DateTime? SyncTime
        {
            get; set;
        }

        public string ExchangeId
        {
            get; set;
        }

        /// <summary>
        /// Throws on every call, so any path that serializes this request to XML ends in
        /// NotSupportedException.
        /// </summary>
        public string ToXml()
        {
            throw new NotSupportedException("XML serialization is not supported for debug meeting requests.");
        }
    }
}

/*
 * An in-memory IProjectMateDataAdapter for the sync-step tests. The constructor creates empty
 * court meeting, meeting request and link collections plus a ServiceParametersStub, which tests
 * fill through Given and read back after a run. The members used by court meeting and meeting
 * request sync record their effects instead of touching a database. UpdateSyncState stores the
 * last pair, and UpdateCourtMeeting sets a flag. The link methods add to or remove from Links, or
 * mark an ExchangeLinkStub.
 */
using System.Collections.Generic;
using Garrotro.ProjectMate.ExchangeSync.Configuration;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.Stubs
{
	public class ProjectMateDataAdapterStub : IProjectMateDataAdapter
	{
        /// <summary>
        /// Contacts and Appointments are not created here and stay null unless a test assigns them.
        /// </summary>
        public ProjectMateDataAdapterStub()
        {
            ServiceParameters = new ServiceParametersStub();

            CourtMeetings = new ProjectMateCourtMeetingCollection();

            MeetingRequests = new ProjectMateMeetingRequestCollection();

            Links = new ExchangeLinkCollection();
        }

        public void LoadContactData()
        {
            throw new System.NotImplementedException();
        }

        public void LoadAppointments()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Loading does nothing, so the court meeting and meeting request collections keep exactly
        /// what the test put into them before the run.
        /// </summary>
        public void LoadMeetingRequests()
        {
        }

        public void LoadCourtMeetings()
        {
        }

        public ProjectMateContactCollection Contacts
        {
            get;
            set;
        }

        public ExchangeLinkCollection Links
        {
            get;
            set;
        }

        public ProjectMateAppointmentCollection Appointments
        {
            get;
            set;
        }

        public ProjectMateMeetingRequestCollection MeetingRequests
        {
            get;
            set;
        }

        public ProjectMateCourtMeetingCollection CourtMeetings
        {
            get;
            set;
        }

        public string ConnectionString
        {
            get;
            set;
        }

        /// <summary>
        /// Holds only the most recent call to UpdateSyncState; earlier saves are overwritten.
        /// </summary>
        public KeyValuePair<ObjectType, SyncState> LastSavedSyncState { get; set; }

        public void ValidateConnection()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Typed as the stub class rather than IServiceParameters, so tests can set sync modes and
        /// flags on it directly.
        /// </summary>
        public ServiceParametersStub ServiceParameters { get; set; }

        /// <summary>
        /// Returns the object held in ServiceParameters, so changes made to it after construction
        /// are seen by the code under test.
        /// </summary>
        public IServiceParameters GetParameters()
        {
            return ServiceParameters;
        }

        public IList<User> GetUsers()
        {
            throw new System.NotImplementedException();
        }

        public IList<ProjectMateItemChange> GetTimeEntryChanges()
        {
            throw new System.NotImplementedException();
        }

        public IList<ProjectMateItemChange> GetContactChanges()
        {
            throw new System.NotImplementedException();
        }

        public SyncState GetSyncState(ObjectType objectType)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Records the object type and state as one pair, for example Calendar with MseSyncState
        /// copied from the Exchange adapter and PjmSyncState 0, which WhenUpdatingSyncState then
        /// reads back.
        /// </summary>
        public void UpdateSyncState(ObjectType objectType, SyncState syncState)
        {
            LastSavedSyncState = new KeyValuePair<ObjectType, SyncState>(objectType, syncState);
        }

        public ProjectMateMeetingRequest FindMeetingRequest(ExchangeMeetingRequest mseItem)
        {
            throw new System.NotImplementedException();
        }

        public ProjectMateAppointment FindTimeEntry(ExchangeAppointment mseItem)
        {
            throw new System.NotImplementedException();
        }

        public ProjectMateContact FindContact(ExchangeContact mseContact)
        {
            throw new System.NotImplementedException();
        }

        public bool IsSynchronized(ExchangeItem mseItem)
        {
            throw new System.NotImplementedException();
        }

        public bool IsSynchronized(ProjectMateItem pjmItem)
        {
            throw new System.NotImplementedException();
        }

        public ProjectMateMeetingRequest CreateMeetingRequest(ExchangeMeetingRequest mseItem)
        {
            throw new System.NotImplementedException();
        }

        public ProjectMateAppointment CreateTimeEntry(ExchangeAppointment mseItem)
        {
            throw new System.NotImplementedException();
        }

        public ProjectMateDataAdapter.UpdateExecuteStatus UpdateMeetingRequest(ProjectMateMeetingRequest destination)
        {
            throw new System.NotImplementedException();
        }

        public ProjectMateDataAdapter.UpdateExecuteStatus UpdateTimeEntry(ProjectMateAppointment destination)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Reports Updated for any meeting and remembers only that some update happened, not which
        /// meeting.
        /// </summary>
        public ProjectMateDataAdapter.UpdateExecuteStatus UpdateCourtMeeting(ProjectMateCourtMeeting destination)
        {
            CourtMeetingWasUpdated = true;
            return ProjectMateDataAdapter.UpdateExecuteStatus.Updated;
        }

        public bool CourtMeetingWasUpdated { get; set; }

        public ProjectMateDataAdapter.UpdateExecuteStatus CreateContact(ExchangeContact mseContact, out ProjectMateContact pjmContact)
        {
            throw new System.NotImplementedException();
        }

        public ProjectMateDataAdapter.UpdateExecuteStatus UpdateContact(ProjectMateContact destination)
        {
            throw new System.NotImplementedException();
        }

        public ProjectMateMeetingRequestCollection GetMeetingRequests()
        {
            throw new System.NotImplementedException();
        }

        public ProjectMateAppointmentCollection GetAppointments()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Links are keyed by the ProjectMate item's id (see CreateExchangeLink), so removing by
        /// pjmItem.Id drops that item's link.
        /// </summary>
        public void TearOffExchangeLink(ProjectMateItem pjmItem)
        {
            Links.Remove(pjmItem.Id);
        }

        /// <summary>
        /// Removes by the link's own id, which for links made here equals the ProjectMate item id.
        /// </summary>
        public void TearOffExchangeLink(IExchangeLink link)
        {
            Links.Remove(link.Id);
        }

        public void UpdateExchangeLink(IExchangeLink link, ProjectMateItem pjmItem, ExchangeItem mseItem)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Changes nothing in Links; it only sets WasUpdated. The cast means the link passed in
        /// must be an ExchangeLinkStub, and any other IExchangeLink type throws
        /// InvalidCastException.
        /// </summary>
        public void UpdateExchangeLink(IExchangeLink link, ProjectMateItem pjmItem, IExchangeCourtMeeting mseItem)
        {
            ((ExchangeLinkStub)link).WasUpdated = true;
        }

        public ExchangeLink CreateExchangeLink(ProjectMateItem pjmItem, ExchangeItem mseItem)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Builds the link from both items. Id is the ProjectMate item id, Data is its XML
        /// snapshot, and SyncTime is the Exchange item's Modified time, so the new link counts as
        /// synced up to that Exchange change.
        /// </summary>
        public ExchangeLink CreateExchangeLink(ProjectMateItem pjmItem, IExchangeCourtMeeting mseItem)
        {
            var link = new ExchangeLink
                           {
                               Id = pjmItem.Id,
                               ExchangeID = mseItem.ExchangeId,
                               Data = pjmItem.ToXml(),
                               SyncTime = mseItem.Modified,
                               ClassName = pjmItem.ClassName
                           };
            // The link is stored as well as returned, so later tear-off calls and Links.Count
            // checks see it.
            Links.Add(link);
            return link;
        }


        public void CleanUpSyncData()
        {
            throw new System.NotImplementedException();
		}
    }
}

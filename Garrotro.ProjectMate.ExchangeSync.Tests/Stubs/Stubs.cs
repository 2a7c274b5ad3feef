/*
 * In-memory Exchange side for sync tests, plus subclasses that record updates.
 * ExchangeDataAdapterStub keeps court meetings in a list that builders fill; its loads do nothing,
 * so a sync step sees exactly that list, and creating or deleting changes it. Service,
 * LoadAppointments and the meeting request create and delete methods throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Garrotro.Adf.Tests.Shared;
using Microsoft.Exchange.WebServices.Data;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.Stubs
{
    /// <summary>
    /// Calendar held in memory: created items are added to CourtMeetings, deleted ones removed.
    /// </summary>
    public class ExchangeDataAdapterStub : IExchangeDataAdapter
    {
        public ExchangeService Service { get { throw new NotImplementedException(); } }
        public string LastSyncState { get; set; }
        public List<IExchangeCourtMeeting> CourtMeetings { get; } = new List<IExchangeCourtMeeting>();
        public List<ExchangeMeetingRequest> MeetingRequests { get; } = new List<ExchangeMeetingRequest>();
        public void LoadAppointments() { throw new NotImplementedException(); }
        public void LoadMeetingRequests() { }
        public void LoadCourtMeetings() { }

        /// <summary>
        /// The new item takes nothing from pjmItem; tests only see that one more item is in
        /// CourtMeetings.
        /// </summary>
        public IExchangeCourtMeeting CreateCourtMeeting(ProjectMateCourtMeeting pjmItem)
        {
            var mseItem = new ExchangeCourtMeetingStub();
            CourtMeetings.Add(mseItem);
            return mseItem;
        }

        /// <summary>
        /// Removes the first entry equal to mseItem.
        /// </summary>
        public void DeleteCourtMeeting(IExchangeCourtMeeting mseItem) { CourtMeetings.Remove(mseItem); }
        public ExchangeMeetingRequest CreateMeetingRequest(ProjectMateMeetingRequest pjmItem) { throw new NotImplementedException(); }
        public void DeleteMeetingRequest(ExchangeMeetingRequest mseItem) { throw new NotImplementedException(); }
    }

    public class ExchangeCourtMeetingStub : IExchangeCourtMeeting
    {
        /// <summary>
        /// Computed once when the stub is made and never changed afterwards.
        /// </summary>
        public string ExchangeId { get; } = "AAMk" + Id.Next;
        public DateTime Modified { get; set; } = 1.01.of2016();
        public string FileAs { get; set; }
        public bool WasUpdatedFromPjmItem { get; private set; }
        /// <summary>
        /// Only records the call; the stub's own fields stay as they were.
        /// </summary>
        public void UpdateFromPjmItem(ProjectMateCourtMeeting pjmItem) { WasUpdatedFromPjmItem = true; }
        /// <summary>
        /// Copies FileAs onto the ProjectMate item's CourtMeetingFileAs.
        /// </summary>
        public void UpdatePjmItem(ProjectMateCourtMeeting pjmItem) { pjmItem.CourtMeetingFileAs = FileAs; }
    }

    public class ExchangeLinkStub : ExchangeLink
    {
        public bool WasUpdated { get; set; }
    }

    public class ProjectMateCourtMeetingStub : ProjectMateCourtMeeting
    {
        public bool WasUpdated { get; set; }

        public override void UpdateFrom(ProjectMateCourtMeeting copy)
        {
            // WasUpdated is set only after the base update returns, so an update that throws
            // leaves it unset.
            base.UpdateFrom(copy);
            WasUpdated = true;
        }
    }
}

/*
 * Talks to the job user's Exchange calendar through an EWS ExchangeService, which is set up from
 * the job configuration. Loaded court meetings and meeting requests are kept as in-memory wrapper
 * lists, and the sync steps search these lists by Exchange id. Load methods replace the lists.
 * Create and delete methods change Exchange and then the matching list, so later lookups in the
 * same run see the change. Loading court meetings also captures an EWS folder sync state, which
 * the court meeting step stores afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Garrotro.Adf.Logging;
using Microsoft.Exchange.WebServices.Data;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Календарь Exchange текущего пользователя задания через Exchange Web Services
    /// </summary>
    public class ExchangeDataAdapter : IExchangeDataAdapter
    {
        private readonly ISyncJob job;

        public ExchangeDataAdapter(ISyncJob job)
        {
            this.job = job;
            var configuration = job.Configuration;
            // Enum.Parse is case-sensitive here. An unknown exchangeVersion name throws
            // ArgumentException and the adapter is not created.
            Service = new ExchangeService((ExchangeVersion)Enum.Parse(typeof(ExchangeVersion), configuration.ExchangeVersion));
            Service.Url = configuration.GetExchangeWebServiceUri();
            NetworkCredential credential = configuration.GetNetworkCredential();
            // A null credential means the configuration has no user name, so the service
            // authenticates as the process account.
            if (credential == null)
                Service.UseDefaultCredentials = true;
            else
                Service.Credentials = credential;
            // The lists start empty so that steps can query them before any load.
            CourtMeetings = new List<IExchangeCourtMeeting>();
            MeetingRequests = new List<ExchangeMeetingRequest>();
        }

        public ExchangeService Service { get; private set; }
        public string LastSyncState { get; private set; }
        public List<IExchangeCourtMeeting> CourtMeetings { get; private set; }
        public List<ExchangeMeetingRequest> MeetingRequests { get; private set; }

        private void Log(string format, params object[] args)
        {
            job.Logger.LogMessage(LogLevel.Info, format, args);
        }

        private List<Appointment> FindAppointments(CalendarSyncPeriod period)
        {
            // The window comes from User.PeriodStart and User.PeriodEnd for the given period.
            // ProjectMateDataAdapter uses the same functions for its own queries, so both sides
            // cover the same range.
            var view = new CalendarView(User.PeriodStart(period), User.PeriodEnd(period));
            return Service.FindAppointments(WellKnownFolderName.Calendar, view).Items.ToList();
        }

        /// <summary>
        /// Only logs what is in the calendar window. Nothing is stored, and the step lists are left
        /// untouched.
        /// </summary>
        public void LoadAppointments()
        {
            var appointments = FindAppointments(job.CurrentUser.CalendarSyncPeriod);
            Log("{0} appointments loaded for {1}", appointments.Count, job.CurrentUser.SmtpAddress);
            foreach (Appointment appointment in appointments)
                Log("{0:yyyy-MM-dd HH:mm} - {1:yyyy-MM-dd HH:mm} {2}", appointment.Start, appointment.End, appointment.Subject);
        }

        public void LoadMeetingRequests()
        {
            // Uses MeetingRequestSyncPeriod, not CalendarSyncPeriod. Every appointment in that
            // window is wrapped, so the meeting request list can hold the same appointments as the
            // court meeting list.
            MeetingRequests = FindAppointments(job.CurrentUser.MeetingRequestSyncPeriod).Select(a => new ExchangeMeetingRequest(a)).ToList();
            Log("{0} meeting requests loaded for {1}", MeetingRequests.Count, job.CurrentUser.SmtpAddress);
        }

        public void LoadCourtMeetings()
        {
            // The sync runs from a null state with IdOnly properties and at most 512 changes. Only
            // the returned SyncState is kept, for UpdateSyncState, and the listed changes are
            // discarded. The state is captured before the appointments below are read.
            LastSyncState = Service.SyncFolderItems(new FolderId(WellKnownFolderName.Calendar), PropertySet.IdOnly,
                null, 512, SyncFolderItemsScope.NormalItems, null).SyncState;
            CourtMeetings = FindAppointments(job.CurrentUser.CalendarSyncPeriod).Select(a => (IExchangeCourtMeeting)new ExchangeCourtMeeting(a)).ToList();
            Log("{0} court meetings loaded for {1}", CourtMeetings.Count, job.CurrentUser.SmtpAddress);
        }

        public IExchangeCourtMeeting CreateCourtMeeting(ProjectMateCourtMeeting pjmItem)
        {
            // Builds a new appointment on this service. It has no Exchange id until Save succeeds,
            // and the link created afterwards reads that id.
            var mseItem = new ExchangeCourtMeeting(Service);
            mseItem.Fill(pjmItem);
            // SendToNone saves the court meeting in the user's calendar without sending
            // invitations.
            mseItem.Save(SendInvitationsMode.SendToNone);
            CourtMeetings.Add(mseItem);
            Log("Court meeting \"{0}\" created for {1}", mseItem.Subject, job.CurrentUser.SmtpAddress);
            return mseItem;
        }

        public void DeleteCourtMeeting(IExchangeCourtMeeting mseItem)
        {
            ((ExchangeItem)mseItem).Delete();
            // The list entry is removed by reference after Exchange moves the item to Deleted
            // Items.
            CourtMeetings.Remove(mseItem);
        }

        public ExchangeMeetingRequest CreateMeetingRequest(ProjectMateMeetingRequest pjmItem)
        {
            var mseItem = new ExchangeMeetingRequest(Service);
            mseItem.Fill(pjmItem);
            // SendToAllAndSaveCopy sends invitations to the required attendees set by Fill and
            // keeps a copy in Sent Items.
            mseItem.Save(SendInvitationsMode.SendToAllAndSaveCopy);
            MeetingRequests.Add(mseItem);
            Log("Meeting request \"{0}\" created for {1}", mseItem.Subject, job.CurrentUser.SmtpAddress);
            return mseItem;
        }

        public void DeleteMeetingRequest(ExchangeMeetingRequest mseItem)
        {
            mseItem.Delete();
            MeetingRequests.Remove(mseItem);
        }
    }
}

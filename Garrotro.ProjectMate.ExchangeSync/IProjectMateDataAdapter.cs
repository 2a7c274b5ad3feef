/*
 * Defines how sync steps use ProjectMate data for the job's current user. They load court meetings
 * or meeting requests, record conflict-checked court meeting times and the Exchange sync state,
 * and create, refresh or remove the link records that pair items with Exchange. In
 * ProjectMateDataAdapter each load also reloads Links.
 */
using System.Collections.Generic;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Данные ProjectMate для синхронизации текущего пользователя задания
    /// </summary>
    public interface IProjectMateDataAdapter
    {
        ExchangeLinkCollection Links { get; }
        ProjectMateMeetingRequestCollection MeetingRequests { get; }
        ProjectMateCourtMeetingCollection CourtMeetings { get; }

        void LoadMeetingRequests();
        void LoadCourtMeetings();

        IServiceParameters GetParameters();
        IList<User> GetUsers();
        void UpdateSyncState(ObjectType objectType, SyncState syncState);
        /// <summary>
        /// Returns NotUpdated when the stored row version no longer matches the one on the item
        /// passed in.
        /// </summary>
        ProjectMateDataAdapter.UpdateExecuteStatus UpdateCourtMeeting(ProjectMateCourtMeeting destination);

        void TearOffExchangeLink(IExchangeLink link);
        /// <summary>
        /// Overloads exist for both ExchangeItem and IExchangeCourtMeeting because court meetings
        /// reach the steps through the interface.
        /// </summary>
        void UpdateExchangeLink(IExchangeLink link, ProjectMateItem pjmItem, ExchangeItem mseItem);
        void UpdateExchangeLink(IExchangeLink link, ProjectMateItem pjmItem, IExchangeCourtMeeting mseItem);
        ExchangeLink CreateExchangeLink(ProjectMateItem pjmItem, ExchangeItem mseItem);
        ExchangeLink CreateExchangeLink(ProjectMateItem pjmItem, IExchangeCourtMeeting mseItem);
    }
}

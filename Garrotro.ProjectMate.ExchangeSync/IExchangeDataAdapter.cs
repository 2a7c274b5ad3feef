/*
 * Contract for reaching the Exchange calendar of the job's current user through an
 * ExchangeService: loading appointments, meeting requests and court meetings, and creating an
 * Exchange item from a ProjectMate item or deleting one.
 */
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Календарь Exchange текущего пользователя задания
    /// </summary>
    public interface IExchangeDataAdapter
    {
        ExchangeService Service { get; }

        /// <summary>
        /// Состояние синхронизации календаря, полученное от Exchange при загрузке заседаний
        /// </summary>
        string LastSyncState { get; }

        List<IExchangeCourtMeeting> CourtMeetings { get; }
        List<ExchangeMeetingRequest> MeetingRequests { get; }

        void LoadAppointments();
        void LoadMeetingRequests();
        void LoadCourtMeetings();

        /// <summary>
        /// Each create method takes the ProjectMate item and returns the Exchange item made from
        /// it; the matching delete method takes that Exchange item back.
        /// </summary>
        IExchangeCourtMeeting CreateCourtMeeting(ProjectMateCourtMeeting pjmItem);
        void DeleteCourtMeeting(IExchangeCourtMeeting mseItem);
        ExchangeMeetingRequest CreateMeetingRequest(ProjectMateMeetingRequest pjmItem);
        void DeleteMeetingRequest(ExchangeMeetingRequest mseItem);
    }
}

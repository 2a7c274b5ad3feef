using Garrotro.Adf.Data;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Параметры службы синхронизации, заданные в ProjectMate
    /// </summary>
    public interface IServiceParameters
    {
        SynchronizationMode MeetginReqestsSyncMode { get; }
        SynchronizationMode CourtMeetgingsSyncMode { get; }
        bool KadArbitrSyncEnabled { get; }
    }

    public class ServiceParameters : IServiceParameters
    {
        /// <summary>
        /// Читает первую строку результата процедуры [exch].[GetParameters]
        /// </summary>
        internal ServiceParameters(AdfDataReader reader)
        {
            if (!reader.Read())
                return;
            MeetginReqestsSyncMode = (SynchronizationMode)reader.GetInt32(reader.GetOrdinal("MeetingRequestsSyncMode"));
            CourtMeetgingsSyncMode = (SynchronizationMode)reader.GetInt32(reader.GetOrdinal("CourtMeetingsSyncMode"));
            KadArbitrSyncEnabled = reader.GetBoolean(reader.GetOrdinal("KadArbitrSyncEnabled"));
        }

        public SynchronizationMode MeetginReqestsSyncMode { get; private set; }
        public SynchronizationMode CourtMeetgingsSyncMode { get; private set; }
        public bool KadArbitrSyncEnabled { get; private set; }
    }
}

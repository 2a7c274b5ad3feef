/*
 * Loads the sync service's parameters from a data reader holding a stored procedure's result;
 * after that they can only be read.
 */
using Garrotro.Adf.Data;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Параметры службы синхронизации, заданные в ProjectMate
    /// </summary>
    public interface IServiceParameters
    {
        SynchronizationMode MeetingRequestsSyncMode { get; }
        SynchronizationMode CourtMeetingsSyncMode { get; }
        bool KadArbitrSyncEnabled { get; }
    }

    public class ServiceParameters : IServiceParameters
    {
        /// <summary>
        /// Читает первую строку результата процедуры [exch].[GetParameters]
        /// </summary>
        internal ServiceParameters(AdfDataReader reader)
        {
            // With no row, every property keeps its default: both modes OneWay (0) and KadArbitr
            // sync off.
            if (!reader.Read())
                return;
            // The cast does not check the range, so a stored 7 yields an undefined
            // SynchronizationMode.
            MeetingRequestsSyncMode = (SynchronizationMode)reader.GetInt32(reader.GetOrdinal("MeetingRequestsSyncMode"));
            CourtMeetingsSyncMode = (SynchronizationMode)reader.GetInt32(reader.GetOrdinal("CourtMeetingsSyncMode"));
            KadArbitrSyncEnabled = reader.GetBoolean(reader.GetOrdinal("KadArbitrSyncEnabled"));
        }

        public SynchronizationMode MeetingRequestsSyncMode { get; private set; }
        public SynchronizationMode CourtMeetingsSyncMode { get; private set; }
        public bool KadArbitrSyncEnabled { get; private set; }
    }
}

/*
 * Settable IServiceParameters whose tests set sync modes and flags directly. Every member is a
 * plain auto-property except TimeZone, which falls back to the local zone.
 */
using System;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.Stubs
{
    public class ServiceParametersStub : IServiceParameters
    {
    	private TimeZoneInfo _timeZone;

    	/// <summary>
    	/// Returns TimeZoneInfo.Local while the backing field is null, so setting TimeZone to null
    	/// restores the local-zone default rather than yielding null.
    	/// </summary>
    	public TimeZoneInfo TimeZone
    	{
    		get
    		{
    		    if (_timeZone == null)
    			    return TimeZoneInfo.Local;

    			return _timeZone;
    		}
    		set { _timeZone = value; }
    	}

    	public bool CleanUpSyncData { get; set; }

        public SynchronizationMode ContactsSyncMode { get; set; }

        public SynchronizationMode TimeEntriesSyncMode { get; set; }

        public SynchronizationMode MeetingRequestsSyncMode { get; set; }

        public SynchronizationMode CourtMeetingsSyncMode { get; set; }

        public string ExchangeSyncAdministrator { get; set; }

        public string ExchangeServerName { get; set; }

        public bool ShouldSyncContacts { get; set; }

        public bool ShouldSyncTimeEntries { get; set; }

        public bool ShouldSyncMeetingRequests { get; set; }

        public bool ShouldSyncCourtMeetings { get; set; }

        public bool KadArbitrSyncEnabled { get; set; }
    }
}

/*
 * Tests what the court-meeting sync saves as its sync state. The Exchange adapter's LastSyncState
 * is copied into MseSyncState, PjmSyncState is 0, and the state is filed under
 * ObjectType.Calendar. The stub records only the last UpdateSyncState call.
 */
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep
{
	public class WhenUpdatingSyncState : TestBase
	{
		[Test]
		public void MseSyncStateIsSaved()
		{
			ExchangeDataAdapter.LastSyncState = "asd-12345";
			CourtMeetingSyncStep.Run();
			Assert.That(ProjectMateDataAdapter.LastSavedSyncState.Value.MseSyncState, Is.EqualTo("asd-12345"));
		}

		[Test]
		public void SyncStateIsSavedWithObjectTypeCalendar()
		{
			ExchangeDataAdapter.LastSyncState = "asd-12345";
			CourtMeetingSyncStep.Run();
			Assert.That(ProjectMateDataAdapter.LastSavedSyncState.Key, Is.EqualTo(ObjectType.Calendar));
		}

		[Test]
		public void PjmSyncStateEqualsZero()
		{
			ExchangeDataAdapter.LastSyncState = "asd-12345";
			CourtMeetingSyncStep.Run();
			Assert.That(ProjectMateDataAdapter.LastSavedSyncState.Value.PjmSyncState, Is.EqualTo(0));
		}
	}
}

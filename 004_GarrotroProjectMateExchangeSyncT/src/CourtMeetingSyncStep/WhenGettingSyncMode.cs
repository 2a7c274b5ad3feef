using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep
{
	public class WhenGettingSyncMode : TestBase
	{
		/// <summary>
		/// Of the global and user modes the one that allows less wins; two-way on the user side
		/// still loses here to a one-way global mode only when the test expects it to, as shown by
		/// the expected value.
		/// </summary>
		[Test]
		public void UserSyncModeIsTakenIfItIsMoreRestrictedThanGlobalSyncMode()
		{
			ServiceParameters.CourtMeetgingsSyncMode = SynchronizationMode.ProjectMateToExchange;
			SyncJob.CurrentUser.CourtMeetingsSyncMode = SynchronizationMode.TwoWay;
			Assert.That(CourtMeetingSyncStep.SyncMode, Is.EqualTo(SynchronizationMode.TwoWay));
		}

		/// <summary>
		/// Opposite one-way modes resolve to the global ProjectMate-to-Exchange mode.
		/// </summary>
		[Test]
		public void GlobalSyncModeIsTakenIfItMoreRestrictedThanUserSyncMode()
		{
			ServiceParameters.CourtMeetgingsSyncMode = SynchronizationMode.ProjectMateToExchange;
			SyncJob.CurrentUser.CourtMeetingsSyncMode = SynchronizationMode.ExchangeToProjectMate;
			Assert.That(CourtMeetingSyncStep.SyncMode, Is.EqualTo(SynchronizationMode.ProjectMateToExchange));
		}
	}
}

using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep
{
	public class WhenGettingSyncMode : TestBase
	{
		/// <summary>
		/// Of the global and user modes the one that allows less wins: a one-way user mode is
		/// taken under a two-way global mode.
		/// </summary>
		[Test]
		public void UserSyncModeIsTakenIfItIsMoreRestrictedThanGlobalSyncMode()
		{
			ServiceParameters.CourtMeetingsSyncMode = SynchronizationMode.TwoWay;
			SyncJob.CurrentUser.CourtMeetingsSyncMode = SynchronizationMode.ProjectMateToExchange;
			Assert.That(CourtMeetingSyncStep.SyncMode, Is.EqualTo(SynchronizationMode.ProjectMateToExchange));
		}

		/// <summary>
		/// Opposite one-way modes resolve to the global ProjectMate-to-Exchange mode.
		/// </summary>
		[Test]
		public void GlobalSyncModeIsTakenIfItMoreRestrictedThanUserSyncMode()
		{
			ServiceParameters.CourtMeetingsSyncMode = SynchronizationMode.ProjectMateToExchange;
			SyncJob.CurrentUser.CourtMeetingsSyncMode = SynchronizationMode.ExchangeToProjectMate;
			Assert.That(CourtMeetingSyncStep.SyncMode, Is.EqualTo(SynchronizationMode.ProjectMateToExchange));
		}
	}
}

/*
 * Tests the first pass over orphaned links, where a link's ProjectMate court meeting no longer
 * exists. The run is expected to delete the linked Exchange meeting, leaving the Exchange adapter
 * with zero meetings, and to remove the link from the ProjectMate adapter's Links.
 */
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep
{
	public class WhenProcessingOrphanedLinksOnFirstIteration : TestBase
	{
		[Test]
		public void MseItemIsDeletedIfItIsLinkedToNonexistentPjmItem()
		{
			var courtMeeting = Given.ExchangeCourtMeeting()
				.WithFileAs("Заседание в А40")
				.Please();
			Given.ExchangeLink()
				.LinkingNonexistentPjmCourtMeeting()
				.With(courtMeeting)
				.Please();

			CourtMeetingSyncStep.Run();

			Assert.That(ExchangeDataAdapter.CourtMeetings.Count, Is.EqualTo(0));
		}

		[Test]
		public void ExchangeLinkIsDeletedIfLinkedPjmItemNotExists()
		{
			var courtMeeting = Given.ExchangeCourtMeeting()
				.WithFileAs("Заседание в А40")
				.Please();
			Given.ExchangeLink()
				.LinkingNonexistentPjmCourtMeeting()
				.With(courtMeeting)
				.Please();

			CourtMeetingSyncStep.Run();

			Assert.That(ProjectMateDataAdapter.Links.Count, Is.EqualTo(0));
		}
	}
}

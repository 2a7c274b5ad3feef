/*
 * Tests the case where neither side of a link exists anymore. The sync run is expected to drop the
 * link, leaving Links empty.
 */
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep
{
	public class WhenProcessingOrphanedLinksOnSecondIteration : TestBase
	{
		[Test]
		public void ExchangeLinkIsDeletedIfLinkedMseItemNotExists()
		{
			Given.ExchangeLink()
				.LinkingNonexistentPjmCourtMeeting()
				.WithNonExistentMseItem()
				.Please();

			CourtMeetingSyncStep.Run();

			Assert.That(ProjectMateDataAdapter.Links.Count, Is.EqualTo(0));
		}
	}
}

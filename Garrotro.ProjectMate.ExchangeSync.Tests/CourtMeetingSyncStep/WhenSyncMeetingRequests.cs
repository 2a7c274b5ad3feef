/*
 * Tests that a meeting-request sync tears off a link whose Exchange item is gone, even though the
 * ProjectMate request still exists.
 */
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep
{
	public class WhenSyncMeetingRequests : TestBase
	{
		[Test]
		public void TearOffLinksForRemovedExchangeMeetings()
		{
			var meetingRequest = Given.ProjectMateMeetingRequest()
				.Please();
			Given.ExchangeLink()
				.Linking(meetingRequest)
				.WithNonExistentMseItem()
				.Please();
			MeetingRequestSyncStep.Run();
			Assert.That(ProjectMateDataAdapter.Links, Is.Empty);
		}
	}
}

/*
 * Tests a court-meeting sync run in which both sides changed since the last sync. The ProjectMate
 * meeting is at row version 2, while the snapshot kept in the link is at version 1 and has a
 * different title. The Exchange meeting was modified one hour after the link's sync time. The
 * expected outcome is that the link is refreshed and the Exchange item is not overwritten from the
 * ProjectMate item.
 */
using Garrotro.Adf.Tests.Shared;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep.ProcessProjectMateItems
{
	using NUnit.Framework;

	public class WhenBothPjmAndMseItemsHasChanges : TestBase
	{
		[Test]
		public void ExchangeLinkIsUpdated()
		{
			var courtMeeting = Given.ProjectMateCourtMeeting()
				.WithFileAs("Заседание в Новгородском суде")
				.WithRowVersion(2)
				.Please();
			// NotInDataContext keeps this older copy out of the ProjectMate collection, so it
			// exists only as the link's stored snapshot; the row-version gap of 2 against 1 is
			// what marks the ProjectMate side as changed.
			var exchangeCourtMeeting = Given.ProjectMateCourtMeeting()
				.WithFileAs("Заседание в А40")
				.WithRowVersion(1)
				.NotInDataContext()
				.Please();
			var mseCourtMeeting = Given.ExchangeCourtMeeting()
				.WithFileAs("Заседание в А40")
				.ModifiedAt(10.06.of2016().At(11))
				.Please();
			// The sync time is one hour before the Exchange item's modification time, which is
			// what marks the Exchange side as changed too.
			var link = Given.ExchangeLink()
				.Linking(courtMeeting)
				.With(mseCourtMeeting)
				.Having(exchangeCourtMeeting)
				.WithSyncTime(10.06.of2016().At(10))
				.Please();

			CourtMeetingSyncStep.Run();

			// WasUpdated is the flag that ProjectMateDataAdapterStub's court-meeting overload of
			// UpdateExchangeLink sets on an ExchangeLinkStub.
			Assert.That(link.WasUpdated, Is.True);
		}

		[Test]
		public void MseItemIsNotChnaged()
		{
			var courtMeeting = Given.ProjectMateCourtMeeting()
				.WithFileAs("Заседание в Новгородском суде")
				.WithRowVersion(2)
				.Please();
			var exchangeCourtMeeting = Given.ProjectMateCourtMeeting()
				.WithFileAs("Заседание в А40")
				.WithRowVersion(1)
				.NotInDataContext()
				.Please();
			var mseCourtMeeting = Given.ExchangeCourtMeeting()
				.WithFileAs("Заседание в А40")
				.ModifiedAt(10.06.of2016().At(11))
				.Please();
			Given.ExchangeLink()
				.Linking(courtMeeting)
				.With(mseCourtMeeting)
				.Having(exchangeCourtMeeting)
				.WithSyncTime(10.06.of2016().At(10))
				.Please();

			CourtMeetingSyncStep.Run();

			Assert.That(mseCourtMeeting.WasUpdatedFromPjmItem, Is.False);
		}
	}
}

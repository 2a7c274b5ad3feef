/*
 * These tests cover the case where neither side of a linked court meeting has changed, and check
 * that a sync run then leaves both the Exchange item and the link alone. Each test builds the same
 * data through the Given builders: a linked ProjectMate item, the copy held by the link, an
 * Exchange stub and the link. It then calls CourtMeetingSyncStep.Run() and reads one stub flag.
 * Neither side counts as changed because the linked item and the copy both have row version 1 and
 * the same file-as text, and the link's sync time equals the Exchange item's Modified value.
 */
using NUnit.Framework;
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs;
using Garrotro.Adf.Tests.Shared;
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs.Builders;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep.ProcessProjectMateItems
{
    public class WhenBothPjmAndMseItemsHasNoChanges : TestBase
	{
        [Test]
		public void MseItemIsNotChanged()
		{
            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                Please();

            // This is the copy attached to the link through Having and kept out of the data
            // context. Its row version and text match pjmItemOfLink, so the ProjectMate side shows
            // no change.
            ProjectMateCourtMeeting pjmItemNotInDataContext = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                NotInDataContext().
                Please();

            ExchangeCourtMeetingStub mseItem = Given.ExchangeCourtMeeting().
                WithFileAs("Заседание в А40").
                Please();

            // WithSyncTime uses mseItem.Modified itself, so the Exchange item was not modified
            // after the last sync.
            Given.ExchangeLink().
                Linking(pjmItemOfLink).
                With(mseItem).
                Having(pjmItemNotInDataContext).
                WithSyncTime(mseItem.Modified).
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

			// Проверяем результаты
            Assert.That(mseItem.WasUpdatedFromPjmItem, Is.False);
		}

        /// <summary>
        /// The data is the same as in MseItemIsNotChanged, but here the link is kept in a variable
        /// so that its WasUpdated flag can be checked after the run.
        /// </summary>
        [Test]
        public void ExchangeLinkIsNotChanged()
        {
            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                Please();

            ProjectMateCourtMeeting pjmItemNotInDataContext = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                NotInDataContext().
                Please();

            ExchangeCourtMeetingStub mseItem = Given.ExchangeCourtMeeting().
                WithFileAs("Заседание в А40").
                Please();

            ExchangeLinkStub link = Given.ExchangeLink().
                Linking(pjmItemOfLink).
                With(mseItem).
                Having(pjmItemNotInDataContext).
                WithSyncTime(mseItem.Modified).
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            // Проверяем результаты
            Assert.That(link.WasUpdated, Is.False);
        }
	}
}

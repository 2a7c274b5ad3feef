/*
 * These tests cover the case where only the ProjectMate side has changed. The linked item is at
 * row version 2 with new file-as text, while the copy held by the link is still at row version 1.
 * The link's sync time equals the Exchange item's Modified value, so the Exchange side shows no
 * change. After CourtMeetingSyncStep.Run() the tests expect the Exchange stub to be updated from
 * the ProjectMate item and the link to be marked updated.
 */
using NUnit.Framework;
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs;
using Garrotro.Adf.Tests.Shared;
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs.Builders;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep.ProcessProjectMateItems
{
    public class WhenOnlyPjmItemHasChanges : TestBase
	{
        [Test]
		public void MseItemIsUpdated()
		{
            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в Новгородском суде").
                WithRowVersion(2).
                Please();

            // The copy keeps row version 1 and the old text. The difference from row version 2 on
            // pjmItemOfLink is what marks the ProjectMate side as changed.
            ProjectMateCourtMeeting pjmItemNotInDataContext = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                NotInDataContext().
                Please();

            ExchangeCourtMeetingStub mseItem = Given.ExchangeCourtMeeting().
                WithFileAs("Заседание в А40").
                Please();

            // The sync time equals mseItem.Modified, so the Exchange item does not count as
            // changed and the update can only flow from ProjectMate to Exchange.
            Given.ExchangeLink().
                Linking(pjmItemOfLink).
                With(mseItem).
                Having(pjmItemNotInDataContext).
                WithSyncTime(mseItem.Modified).
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

			// Проверяем результаты
            Assert.That(mseItem.WasUpdatedFromPjmItem, Is.True);
		}

        [Test]
        public void ExchangeLinkIsUpdated()
        {
            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в Новгородском суде").
                WithRowVersion(2).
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

            Assert.That(link.WasUpdated, Is.True);
        }
	}
}

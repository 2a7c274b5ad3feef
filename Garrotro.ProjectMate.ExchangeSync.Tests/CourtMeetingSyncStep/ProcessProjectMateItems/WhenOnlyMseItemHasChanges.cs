/*
 * These tests cover the case where only the Exchange item has changed. Its Modified time is 10.00
 * while the link's sync time is 9.00 on the same day, and the linked ProjectMate item and its copy
 * both stay at row version 1. Setup puts both the service-wide and the current user's
 * court-meeting sync mode into TwoWay. Individual tests then change one setting, either the user's
 * mode or KadArbitrSyncEnabled, and check through stub flags whether the change reached
 * ProjectMate, the linked item and the link. The three KadArbitr tests cover these combinations:
 * enabled with the item marked blocks the update, disabled with the item marked allows it, and
 * enabled with the item unmarked allows it.
 */
using NUnit.Framework;
using Garrotro.Adf.Tests.Shared;
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs;
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs.Builders;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep.ProcessProjectMateItems
{
    public class WhenOnlyMseItemHasChanges : TestBase
    {
        protected override void Setup()
        {
            base.Setup();

            // These assignments come after base.Setup(), so every test in this class starts with
            // TwoWay on both the service and the current user, whatever the base setup assigned.
            ServiceParameters.CourtMeetingsSyncMode = SynchronizationMode.TwoWay;
            SyncJob.CurrentUser.CourtMeetingsSyncMode = SynchronizationMode.TwoWay;
        }

        /// <summary>
        /// Only the user's mode becomes OneWay and ServiceParameters stays TwoWay. The expected
        /// False result therefore shows that the user's mode alone is enough to stop the
        /// ProjectMate update.
        /// </summary>
        [Test]
        public void UpdateIsNotPerformedIfSyncModeIsNotTwoWay()
        {
            // Настраиваем синхронизацию в одну сторону
            SyncJob.CurrentUser.CourtMeetingsSyncMode = SynchronizationMode.OneWay;
            
            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                 WithFileAs("Заседание в А40").
                 WithRowVersion(1).
                 AsStub().
                 Please();

            // The copy matches the linked item at row version 1, so the only change in this data
            // comes from the Exchange side.
            ProjectMateCourtMeeting pjmItemNotInDataContext = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                NotInDataContext().
                Please();

            // The Exchange item carries different file-as text from the ProjectMate items and a
            // Modified time of 10.00. An update would carry that newer text into ProjectMate.
            ExchangeCourtMeetingStub mseItem = Given.ExchangeCourtMeeting().
                WithFileAs("Заседание в Новгородском суде").
                ModifiedAt(15.06.of2016().At(10.00)).
                Please();

            // The sync time of 9.00 is one hour before the Exchange item's Modified time of 10.00.
            // That gap is what makes the Exchange item count as changed since the last sync.
            Given.ExchangeLink().
                Linking(pjmItemOfLink).
                With(mseItem).
                Having(pjmItemNotInDataContext).
                WithSyncTime(15.06.of2016().At(9.00)).
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            Assert.That(ProjectMateDataAdapter.CourtMeetingWasUpdated, Is.False);
        }

        /// <summary>
        /// This is the same data as the OneWay test, but both modes are TwoWay from Setup. The
        /// expected result is therefore the opposite: the adapter's CourtMeetingWasUpdated flag
        /// becomes True.
        /// </summary>
        [Test]
        public void CopyOfPjmItemIsUpdated()
        {
            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                AsStub().
                Please();

            ProjectMateCourtMeeting pjmItemNotInDataContext = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                NotInDataContext().
                Please();

            ExchangeCourtMeetingStub mseItem = Given.ExchangeCourtMeeting().
                WithFileAs("Заседание в Новгородском суде").
                ModifiedAt(15.06.of2016().At(10.00)).
                Please();
            
            Given.ExchangeLink().
                Linking(pjmItemOfLink).
                With(mseItem).
                Having(pjmItemNotInDataContext).
                WithSyncTime(15.06.of2016().At(9.00)).
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            Assert.That(ProjectMateDataAdapter.CourtMeetingWasUpdated, Is.True);
        }

        /// <summary>
        /// KadArbitrSyncEnabled is true and both the linked item and its copy are marked
        /// SynchronizedWithKadArbitr. Under these conditions the Exchange change must not reach
        /// ProjectMate, even in TwoWay mode.
        /// </summary>
        [Test]
        public void SyncIsNotPerformedIfKadArbitrSyncEnabledAndCourtMeetingIsSynchronizedWithKadArbitr()
        {
            ServiceParameters.KadArbitrSyncEnabled = true;

            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                SynchronizedWithKadArbitr().
                AsStub().
                Please();

            // The copy is marked SynchronizedWithKadArbitr as well, so the linked item and the
            // copy agree on the flag as well as on the row version.
            ProjectMateCourtMeeting pjmItemNotInDataContext = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                SynchronizedWithKadArbitr().
                NotInDataContext().
                Please();

            ExchangeCourtMeetingStub mseItem = Given.ExchangeCourtMeeting().
                WithFileAs("Заседание в Новгородском суде").
                ModifiedAt(15.06.of2016().At(10.00)).
                Please();

            Given.ExchangeLink().
                Linking(pjmItemOfLink).
                With(mseItem).
                Having(pjmItemNotInDataContext).
                WithSyncTime(15.06.of2016().At(9.00)).
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            Assert.That(ProjectMateDataAdapter.CourtMeetingWasUpdated, Is.False);
        }

        /// <summary>
        /// The items are marked exactly as in the previous test, but KadArbitrSyncEnabled is false.
        /// The expected True shows that the mark only blocks the update while the setting is on.
        /// </summary>
        [Test]
        public void SyncIsPerformedIfKadArbitrSyncDisabledAndCourtMeetingIsSynchronizedWithKadArbitr()
        {
            ServiceParameters.KadArbitrSyncEnabled = false;

            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                SynchronizedWithKadArbitr().
                AsStub().
                Please();

            ProjectMateCourtMeeting pjmItemNotInDataContext = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                SynchronizedWithKadArbitr().
                NotInDataContext().
                Please();

            ExchangeCourtMeetingStub mseItem = Given.ExchangeCourtMeeting().
                WithFileAs("Заседание в Новгородском суде").
                ModifiedAt(15.06.of2016().At(10.00)).
                Please();

            Given.ExchangeLink().
                Linking(pjmItemOfLink).
                With(mseItem).
                Having(pjmItemNotInDataContext).
                WithSyncTime(15.06.of2016().At(9.00)).
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            Assert.That(ProjectMateDataAdapter.CourtMeetingWasUpdated, Is.True);
        }

        /// <summary>
        /// The setting is on but neither item is marked SynchronizedWithKadArbitr. The update still
        /// goes through, so both conditions are needed to block it.
        /// </summary>
        [Test]
        public void SyncIsPerformedIfKadArbitrSyncEnabledAndCourtMeetingIsNotSynchronizedWithKadArbitr()
        {
            ServiceParameters.KadArbitrSyncEnabled = true;

            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                AsStub().
                Please();

            ProjectMateCourtMeeting pjmItemNotInDataContext = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                NotInDataContext().
                Please();

            ExchangeCourtMeetingStub mseItem = Given.ExchangeCourtMeeting().
                WithFileAs("Заседание в Новгородском суде").
                ModifiedAt(15.06.of2016().At(10.00)).
                Please();

            Given.ExchangeLink().
                Linking(pjmItemOfLink).
                With(mseItem).
                Having(pjmItemNotInDataContext).
                WithSyncTime(15.06.of2016().At(9.00)).
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            Assert.That(ProjectMateDataAdapter.CourtMeetingWasUpdated, Is.True);
        }

        /// <summary>
        /// This test checks the linked item itself rather than the adapter flag. It relies on
        /// AsStub having built pjmItemOfLink as a ProjectMateCourtMeetingStub.
        /// </summary>
        [Test]
        public void OriginalPjmItemIsUpdatedFromCopy()
        {
            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                AsStub().
                Please();

            ProjectMateCourtMeeting pjmItemNotInDataContext = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                NotInDataContext().
                Please();

            ExchangeCourtMeetingStub mseItem = Given.ExchangeCourtMeeting().
                WithFileAs("Заседание в Новгородском суде").
                ModifiedAt(15.06.of2016().At(10.00)).
                Please();

            Given.ExchangeLink().
                Linking(pjmItemOfLink).
                With(mseItem).
                Having(pjmItemNotInDataContext).
                WithSyncTime(15.06.of2016().At(9.00)).
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            // The cast to ProjectMateCourtMeetingStub works only because the builder was called
            // with AsStub(). The same cast on an item built without AsStub would throw
            // InvalidCastException.
            Assert.That(((ProjectMateCourtMeetingStub)pjmItemOfLink).WasUpdated, Is.True);
        }

        /// <summary>
        /// The link is kept in a variable so that its WasUpdated flag can be read after the run.
        /// The flag is expected True once the Exchange change has been applied.
        /// </summary>
        [Test]
        public void ExchangeLinkIsUpdated()
        {
            // Исходные данные
            ProjectMateCourtMeeting pjmItemOfLink = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                AsStub().
                Please();

            ProjectMateCourtMeeting pjmItemNotInDataContext = Given.ProjectMateCourtMeeting().
                WithFileAs("Заседание в А40").
                WithRowVersion(1).
                NotInDataContext().
                Please();

            ExchangeCourtMeetingStub mseItem = Given.ExchangeCourtMeeting().
                WithFileAs("Заседание в Новгородском суде").
                ModifiedAt(15.06.of2016().At(10.00)).
                Please();

            ExchangeLinkStub link = Given.ExchangeLink().
                Linking(pjmItemOfLink).
                With(mseItem).
                Having(pjmItemNotInDataContext).
                WithSyncTime(15.06.of2016().At(9.00)).
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            Assert.That(link.WasUpdated, Is.True);
        }
    }
}

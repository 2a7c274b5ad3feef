/*
 * These tests cover general handling of ProjectMate items. A link that points to an Exchange item
 * that does not exist is removed. A ProjectMate item without a link gets a new Exchange item,
 * which is then linked back to it.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs.Builders;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep.ProcessProjectMateItems
{
    public class WhenProcessingPjmItems : TestBase
	{
        [Test]
        public void LinkIsDeletedIfPjmItemIsLinkedToNonExistentMseItem()
        {
            ProjectMateCourtMeeting pjmItem = Given.ProjectMateCourtMeeting().
                Please();

            Given.ExchangeLink().
                Linking(pjmItem).
                WithNonExistentMseItem().
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            // This count only reaches 0 if the run removed the single link built above.
            Assert.That(ProjectMateDataAdapter.Links.Count, Is.EqualTo(0));
        }

        [Test]
        public void MseItemIsCreatedIfPjmItemHasNoLink()
        {
            // Вспомогательные данные
            ExchangeDataAdapter.CourtMeetings.Clear();

            // The item is built without any link, so the run has to create its Exchange
            // counterpart. The list is cleared first so that the expected count of 1 can only come
            // from the new item.
            Given.ProjectMateCourtMeeting().
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            Assert.That(ExchangeDataAdapter.CourtMeetings.Count, Is.EqualTo(1));
        }

        [Test]
        public void NewMseItemIsLinkedToPjmItem()
        {
            ProjectMateDataAdapter.Links.Clear();

            ProjectMateCourtMeeting pjmItem = Given.ProjectMateCourtMeeting().
                Please();

            // Выполеняем синхронизацию
            CourtMeetingSyncStep.Run();

            // Single() throws unless exactly one link exists. The test compares that link's Id
            // with the ProjectMate item's Id.
            Assert.That(ProjectMateDataAdapter.Links.Single().Id, Is.EqualTo(pjmItem.Id));
        }
	}
}

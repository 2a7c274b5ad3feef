/*
 * Checks the Comments text built for a ProjectMate court meeting. The free-text comments come
 * first, followed by a separator line of equals signs and then each non-empty attribute, such as
 * instance type, court, room, judge, secretary, result, title, case link and side. The separator
 * appears whether or not any attribute is filled. The two date fields depend on the meeting
 * result. The next meeting date is shown only for AppealingPostponed or AnnouncedInterval, and the
 * term of appeal only for JudgementPassed. Most tests check only that a substring is present, not
 * the full layout.
 */
using System;
using Garrotro.Adf.Domain;
using Garrotro.Adf.Tests.Shared;
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep
{
	public class WhenGettingProjectMateCourtMeetingComment : TestBase
	{
		[Test]
		public void CommentTextIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithComments("some comments")
				.Please().Comments, Contains.Substring("some comments"));
		}

		[Test]
		public void MagicLineIsPresentIfThereAreAnyAdditionalCourtMeetingAttributesFilled()
		{
			// Only the instance type is set here, so the separator is expected even with no
			// free-text comments.
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithInstanceType("Первая")
				.Please().Comments, Contains.Substring("====================="));
		}

		[Test]
		public void MagicLineIsPresentEvenIfThereAreNoAdditionalCourtMeetingAttributesFilled()
		{
			// The reverse case: comments only and no attribute, and the separator is still
			// expected.
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithComments("some comments")
				.Please().Comments, Is.StringContaining("====================="));
		}

		[Test]
		public void MagicLineGoesBeforeAdditionalAttributes()
		{
			var result = Given.ProjectMateCourtMeeting()
				.WithInstanceType("Первая")
				.Please().Comments;
			// IndexOf finds the first occurrence, so the separator must start before the first
			// place the instance type text appears.
			Assert.That(result.IndexOf("====================="), Is.LessThan(result.IndexOf("Первая")));
		}

		[Test]
		public void MagicLineGoesAfterCourtMeetingComments()
		{
			var result = Given.ProjectMateCourtMeeting()
				.WithInstanceType("Первая")
				.WithComments("some comments")
				.Please().Comments;
			// Both values are set, so this fixes the order: comment text, then separator, then the
			// attributes.
			Assert.That(result.IndexOf("some comments"), Is.LessThan(result.IndexOf("=====================")));
		}

		[Test]
		public void InstanceTypeIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithInstanceType("Первая")
				.Please().Comments, Contains.Substring("Первая"));
		}

		[Test]
		public void CourtInstitutionIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithCourtInstitution("АС Волго-вятского округа")
				.Please().Comments, Contains.Substring("АС Волго-вятского округа"));
		}

		[Test]
		public void VideoconferencingCourtInstitutionIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithVideoconferencingCourtInstitution("АС Волго-вятского округа")
				.Please().Comments, Contains.Substring("АС Волго-вятского округа"));
		}

		[Test]
		public void RoomIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithRoom("207")
				.Please().Comments, Contains.Substring("207"));
		}

		[Test]
		public void JudgeIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithJudge("Judge Dredd")
				.Please().Comments, Contains.Substring("Judge Dredd"));
		}

		[Test]
		public void SecretaryIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithSecretary("Птица-секретарь")
				.Please().Comments, Contains.Substring("Птица-секретарь"));
		}

		[Test]
		public void SecretaryPhoneIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithSecretaryPhone("234-56-78")
				.Please().Comments, Contains.Substring("234-56-78"));
		}

		[Test]
		public void ResultIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithResult("Производство прекращено")
				.Please().Comments, Contains.Substring("Производство прекращено"));
		}

		[Test]
		public void NextCourtMeetingDateIsPresentIfCourtMeetingResultPostponed()
		{
			// A date is kept only when it fits the result; AppealingPostponed is one of the two
			// results that show the next meeting date.
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithNextCourtMeetingDate(12.06.of2016())
				.WithCourtMeetingResultId(CourtMeetingResult.AppealingPostponed)
				.Please().Comments, Contains.Substring("12.06.2016"));
		}

		[Test]
		public void NextCourtMeetingDateIsPresentIfCourtMeetingResultAnnouncedInterval()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithNextCourtMeetingDate(12.06.of2016())
				.WithCourtMeetingResultId(CourtMeetingResult.AnnouncedInterval)
				.Please().Comments, Contains.Substring("12.06.2016"));
		}

		[Test]
		public void TermOfAppealIsPresentIfCourtMeetingResultJudgementPassed()
		{
			// The term of appeal goes with JudgementPassed, not with the results that show the
			// next meeting date.
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithTermOfAppeal(12.06.of2016())
				.WithCourtMeetingResultId(CourtMeetingResult.JudgementPassed)
				.Please().Comments, Contains.Substring("12.06.2016"));
		}

		[Test]
		public void NextCourtMeetingDateNotPresentIfCourtMeetingResultNotPostponded()
		{
			// NotChosen suppresses the date. Only the day and month part is searched for, so any
			// output format containing that fragment would also fail the test.
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithNextCourtMeetingDate(12.06.of2016())
				.WithCourtMeetingResultId(CourtMeetingResult.NotChosen)
				.Please().Comments, Is.Not.ContainsSubstring("12.06"));
		}

		[Test]
		public void TermOfAppealNotPresentIfCourtMeetingResultNotAnnouncedInterval()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithTermOfAppeal(12.06.of2016())
				.WithCourtMeetingResultId(CourtMeetingResult.NotChosen)
				.Please().Comments, Is.Not.ContainsSubstring("12.06"));
		}

		[Test]
		public void TermOfAppealNotPresentIfCourtMeetingResultNotJudgementPassed()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithTermOfAppeal(12.06.of2016())
				.WithCourtMeetingResultId(CourtMeetingResult.NotChosen)
				.Please().Comments, Is.Not.ContainsSubstring("12.06"));
		}

		[Test]
		public void CourtMeetingFileAsIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithFileAs("Защита интересов в суде")
				.Please().Comments, Contains.Substring("Защита интересов в суде"));
		}

		[Test]
		public void LegalCaseWebPageLinkIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithLegalCaseWebPageLink("https://kad.arbitr.ru/card/as123")
				.Please().Comments, Contains.Substring("https://kad.arbitr.ru/card/as123"));
		}

		[Test]
		public void LegalCaseSideIsPresentIfNotEmpty()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithLegalCaseSide("Истца")
				.Please().Comments, Contains.Substring("Истца"));
		}
	}
}

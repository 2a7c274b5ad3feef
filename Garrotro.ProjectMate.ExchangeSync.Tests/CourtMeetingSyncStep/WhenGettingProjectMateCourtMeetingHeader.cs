/*
 * Checks the FileAs header built for a court meeting. It consists of the project number, the legal
 * case number and a fixed label, joined with " | ". The case number is left out when it equals the
 * project number. When a court institution code or short name is set, " в " and that value are
 * appended to the label, and in both shown cases it takes the place of the full court name.
 */
using Garrotro.Adf.Tests.Shared;
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.CourtMeetingSyncStep
{
	public class WhenGettingProjectMateCourtMeetingHeader : TestBase
	{
		[Test]
		public void HeaderFormatIsCorrect()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithProjectNumber("Donkey")
				.WithLegalCaseNumber("Gopher")
				.Please().FileAs, Is.EqualTo("Donkey | Gopher | Судебное заседание"));
		}

		[Test]
		public void HeaderFormatIsCorrectWhenProjectNumberEqualsLegalCaseNumber()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithProjectNumber("Donkey")
				.WithLegalCaseNumber("Donkey")
				.Please().FileAs, Is.EqualTo("Donkey | Судебное заседание"));
		}

		[Test]
		public void HeaderFormatIsCorrectWithCode()
		{
			// Both a code and a full court name are set, and the expected header uses the code.
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithProjectNumber("Donkey")
				.WithLegalCaseNumber("Gopher")
				.WithCourtInstitutionCode("A14")
				.WithCourtInstitution("Санкт-Петербургский суд")
				.Please().FileAs, Is.EqualTo("Donkey | Gopher | Судебное заседание в A14"));
		}

		[Test]
		public void HeaderFormatIsCorrectWithCourtInstitutionShortName()
		{
			Assert.That(Given.ProjectMateCourtMeeting()
				.WithProjectNumber("Donkey")
				.WithLegalCaseNumber("Gopher")
				.WithCourtInstitution("Санкт-Петербургский суд")
				.WithCourtInstitutionShortName("СПБ суд")
				.Please().FileAs, Is.EqualTo("Donkey | Gopher | Судебное заседание в СПБ суд"));
		}
	}
}

/*
 * Represents a ProjectMate court meeting with the fields read by GetCourtMeetings. It computes the
 * Exchange subject (FileAs) and body (Comments) from those fields. Copy and UpdateFrom support the
 * guarded write in CourtMeetingSyncStep: the Exchange times are applied to a copy, and only a
 * successful database update carries them back into this object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garrotro.Adf.Domain;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Судебное заседание ProjectMate
    /// </summary>
    public class ProjectMateCourtMeeting : ProjectMateItem
    {
        /// <summary>
        /// Saved as ClassName in link records, and the sync steps filter Links by it.
        /// </summary>
        public const string CourtMeetingClassName = "CourtMeeting";

        public override string ClassName { get { return CourtMeetingClassName; } }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string ProjectNumber { get; set; }
        public string LegalCaseNumber { get; set; }
        public string InstanceType { get; set; }
        public string CourtInstitution { get; set; }
        public string CourtInstitutionCode { get; set; }
        public string CourtInstitutionShortName { get; set; }
        public string VideoconferencingCourtInstitution { get; set; }
        public string Room { get; set; }
        public string Judge { get; set; }
        public string Secretary { get; set; }
        public string SecretaryPhone { get; set; }
        public string Result { get; set; }
        public CourtMeetingResult CourtMeetingResultId { get; set; }
        public DateTime? NextCourtMeetingDate { get; set; }
        public DateTime? TermOfAppeal { get; set; }
        public string LegalCaseWebPageLink { get; set; }
        public string LegalCaseSide { get; set; }
        public bool SynchronizedWithKadArbitr { get; set; }

        /// <summary>
        /// Собственное название заседания
        /// </summary>
        public string CourtMeetingFileAs { get; set; }

        /// <summary>
        /// Собственные комментарии к заседанию
        /// </summary>
        public string CourtMeetingComments { get; set; }

        /// <summary>
        /// Заголовок в Exchange: "проект | дело | Судебное заседание в суде"
        /// </summary>
        public string FileAs
        {
            get
            {
                // The court code is preferred. The short name is used only when the code is null
                // or empty.
                string court = !string.IsNullOrEmpty(CourtInstitutionCode) ? CourtInstitutionCode : CourtInstitutionShortName;
                // The case number is left out when it equals the project number, and null or empty
                // parts are dropped before joining. Example: project "P-1", case "A-7", court code
                // "C" gives "P-1 | A-7 | " followed by the fixed label and " в C". With case "P-1"
                // the middle part is missing.
                var parts = new[]
                {
                    ProjectNumber,
                    LegalCaseNumber == ProjectNumber ? null : LegalCaseNumber,
                    "Судебное заседание" + (string.IsNullOrEmpty(court) ? "" : " в " + court)
                };
                return string.Join(" | ", parts.Where(p => !string.IsNullOrEmpty(p)));
            }
        }

        /// <summary>
        /// Текст в Exchange: комментарии, разделитель и заполненные реквизиты заседания
        /// </summary>
        public string Comments
        {
            get
            {
                // The next meeting date is shown only for the two deferral results. The term of
                // appeal is shown only for JudgementPassed, so a stored date is hidden under any
                // other result.
                bool deferred = CourtMeetingResultId == CourtMeetingResult.AppealingPostponed ||
                    CourtMeetingResultId == CourtMeetingResult.AnnouncedInterval;
                // The separator line is always present. A null CourtMeetingComments is dropped by
                // the final filter, so the body then starts with the separator.
                var lines = new List<string> { CourtMeetingComments, "=====================" };
                AddLine(lines, "Инстанция", InstanceType);
                AddLine(lines, "Суд", CourtInstitution);
                AddLine(lines, "Суд (ВКС)", VideoconferencingCourtInstitution);
                AddLine(lines, "Зал", Room);
                AddLine(lines, "Судья", Judge);
                AddLine(lines, "Секретарь", Secretary);
                AddLine(lines, "Телефон секретаря", SecretaryPhone);
                AddLine(lines, "Результат", Result);
                AddLine(lines, "Дата следующего заседания", deferred ? FormatDate(NextCourtMeetingDate) : null);
                AddLine(lines, "Срок обжалования", CourtMeetingResultId == CourtMeetingResult.JudgementPassed ? FormatDate(TermOfAppeal) : null);
                AddLine(lines, "Заседание", CourtMeetingFileAs);
                AddLine(lines, "Карточка дела", LegalCaseWebPageLink);
                AddLine(lines, "Сторона по делу", LegalCaseSide);
                return string.Join(Environment.NewLine, lines.Where(l => l != null));
            }
        }

        private static void AddLine(List<string> lines, string name, string value)
        {
            // Labels with a null or empty value are skipped, so only filled fields appear.
            if (!string.IsNullOrEmpty(value))
                lines.Add(name + ": " + value);
        }

        private static string FormatDate(DateTime? date)
        {
            // Formats as two-digit day and month with a four-digit year, dot-separated, in the
            // invariant culture. A null date returns null, and AddLine then skips that line.
            return date.HasValue ? date.Value.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) : null;
        }

        public ProjectMateCourtMeeting Copy()
        {
            // A shallow copy. Every property declared in this class is a value type or a string,
            // so setting them on the copy leaves the original as it was.
            return (ProjectMateCourtMeeting)MemberwiseClone();
        }

        /// <summary>
        /// Переносит изменения, сохранённые в ProjectMate через копию заседания
        /// </summary>
        public virtual void UpdateFrom(ProjectMateCourtMeeting copy)
        {
            // Copies back only the fields that UpdatePjmItem and UpdateCourtMeeting change: the
            // times and the row version the database returned.
            Start = copy.Start;
            End = copy.End;
            RowVersion = copy.RowVersion;
        }
    }
}

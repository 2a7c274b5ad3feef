namespace Garrotro.Adf.Domain
{
    /// <summary>
    /// Результат судебного заседания
    /// </summary>
    public enum CourtMeetingResult
    {
        NotChosen = 0,
        AppealingPostponed = 1,
        AnnouncedInterval = 2,
        JudgementPassed = 3
    }
}

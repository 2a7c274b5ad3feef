IF OBJECT_ID('exch.GetCourtMeetings') IS NOT NULL
    DROP PROCEDURE exch.GetCourtMeetings
GO
CREATE PROCEDURE exch.GetCourtMeetings
    @UserID int, @DateFrom datetime, @DateTo datetime
AS
    SELECT CourtMeetingID, CAST(RowVersion AS bigint) AS RowVersion, Start, [End], FileAs, Comments,
        ProjectNumber, LegalCaseNumber, InstanceType, CourtInstitution, CourtInstitutionCode,
        CourtInstitutionShortName, VideoconferencingCourtInstitution, Room, Judge, Secretary, SecretaryPhone,
        Result, CourtMeetingResultID, NextCourtMeetingDate, TermOfAppeal, LegalCaseWebPageLink, LegalCaseSide,
        SynchronizedWithKadArbitr
    FROM exch.CourtMeeting
    WHERE UserID = @UserID AND [End] > @DateFrom AND Start < @DateTo
GO

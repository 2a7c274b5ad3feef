IF OBJECT_ID('exch.UserBrowse') IS NOT NULL
    DROP PROCEDURE exch.UserBrowse
GO
CREATE PROCEDURE exch.UserBrowse
AS
    -- Obsolete: one row per user with the first email only
    SELECT u.UserID, u.EmployeeID, u.FileAs,
        (SELECT TOP 1 e.Email FROM exch.UserEmail e WHERE e.UserID = u.UserID ORDER BY e.SortOrder) AS Email,
        u.NTLogin, u.ContactsSyncMode, u.TimeEntriesSyncMode, u.MeetingRequestsSyncMode, u.CourtMeetingsSyncMode,
        u.CalendarSyncPeriod, u.MeetingRequestSyncPeriod, u.SyncReminders, u.LoggingMode
    FROM exch.UserSettings u
    ORDER BY u.UserID
GO

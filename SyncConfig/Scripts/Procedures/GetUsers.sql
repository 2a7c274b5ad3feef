IF OBJECT_ID('exch.GetUsers') IS NOT NULL
    DROP PROCEDURE exch.GetUsers
GO
CREATE PROCEDURE exch.GetUsers
AS
    -- One row per email of each user; Email is the first one, UserEmail the one of the row
    SELECT u.UserID, u.EmployeeID, u.FileAs,
        (SELECT TOP 1 f.Email FROM exch.UserEmail f WHERE f.UserID = u.UserID ORDER BY f.SortOrder) AS Email,
        e.Email AS UserEmail,
        u.NTLogin, u.ContactsSyncMode, u.TimeEntriesSyncMode, u.MeetingRequestsSyncMode, u.CourtMeetingsSyncMode,
        u.CalendarSyncPeriod, u.MeetingRequestSyncPeriod, u.SyncReminders, u.LoggingMode
    FROM exch.UserSettings u
    LEFT JOIN exch.UserEmail e ON e.UserID = u.UserID
    ORDER BY u.UserID, e.SortOrder
GO

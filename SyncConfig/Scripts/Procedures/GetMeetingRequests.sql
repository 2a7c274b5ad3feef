IF OBJECT_ID('exch.GetMeetingRequests') IS NOT NULL
    DROP PROCEDURE exch.GetMeetingRequests
GO
CREATE PROCEDURE exch.GetMeetingRequests
    @UserID int, @DateFrom datetime, @DateTo datetime
AS
    SELECT MeetingRequestID, CAST(RowVersion AS bigint) AS RowVersion, FileAs, Comments, Start, [End],
        Location, Importance, Reminder, ReminderMinutesBeforeStart
    FROM exch.MeetingRequest
    WHERE UserID = @UserID AND [End] > @DateFrom AND Start < @DateTo
GO

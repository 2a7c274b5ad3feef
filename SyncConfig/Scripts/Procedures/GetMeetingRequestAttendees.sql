IF OBJECT_ID('exch.GetMeetingRequestAttendees') IS NOT NULL
    DROP PROCEDURE exch.GetMeetingRequestAttendees
GO
CREATE PROCEDURE exch.GetMeetingRequestAttendees
    @UserID int
AS
    SELECT a.MeetingRequestID, a.FileAs, a.Email
    FROM exch.MeetingRequestAttendee a
    JOIN exch.MeetingRequest r ON r.MeetingRequestID = a.MeetingRequestID
    WHERE r.UserID = @UserID
GO

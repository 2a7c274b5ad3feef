IF OBJECT_ID('exch.UpdateCourtMeeting') IS NOT NULL
    DROP PROCEDURE exch.UpdateCourtMeeting
GO
CREATE PROCEDURE exch.UpdateCourtMeeting
    @CourtMeetingID int, @RowVersion bigint, @Start datetime, @End datetime
AS
    -- Returns the new row version, or NULL when the meeting was changed after it was read
    UPDATE exch.CourtMeeting
    SET Start = @Start, [End] = @End
    WHERE CourtMeetingID = @CourtMeetingID AND CAST(RowVersion AS bigint) = @RowVersion
    IF @@ROWCOUNT = 1
        SELECT CAST(RowVersion AS bigint) FROM exch.CourtMeeting WHERE CourtMeetingID = @CourtMeetingID
    ELSE
        SELECT CAST(NULL AS bigint)
GO

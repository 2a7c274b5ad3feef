IF OBJECT_ID('exch.GetParameters') IS NOT NULL
    DROP PROCEDURE exch.GetParameters
GO
CREATE PROCEDURE exch.GetParameters
AS
    SELECT TOP 1 MeetingRequestsSyncMode, CourtMeetingsSyncMode, KadArbitrSyncEnabled
    FROM exch.Parameters
GO

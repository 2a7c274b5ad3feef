IF OBJECT_ID('exch.UpdateSyncState') IS NOT NULL
    DROP PROCEDURE exch.UpdateSyncState
GO
CREATE PROCEDURE exch.UpdateSyncState
    @UserID int, @ObjectType int, @PjmSyncState bigint, @MseSyncState nvarchar(max)
AS
    UPDATE exch.SyncState
    SET PjmSyncState = @PjmSyncState, MseSyncState = @MseSyncState
    WHERE UserID = @UserID AND ObjectType = @ObjectType
    IF @@ROWCOUNT = 0
        INSERT INTO exch.SyncState (UserID, ObjectType, PjmSyncState, MseSyncState)
        VALUES (@UserID, @ObjectType, @PjmSyncState, @MseSyncState)
GO

IF OBJECT_ID('exch.CleanUpSyncData') IS NOT NULL
    DROP PROCEDURE exch.CleanUpSyncData
GO
CREATE PROCEDURE exch.CleanUpSyncData
AS
    -- Forgets what was synchronized, so every user is synchronized anew
    DELETE FROM exch.ExchangeLink
    DELETE FROM exch.SyncState
GO

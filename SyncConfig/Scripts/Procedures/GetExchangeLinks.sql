IF OBJECT_ID('exch.GetExchangeLinks') IS NOT NULL
    DROP PROCEDURE exch.GetExchangeLinks
GO
CREATE PROCEDURE exch.GetExchangeLinks
    @UserID int
AS
    SELECT ItemID, ClassName, ExchangeID, Data, SyncTime
    FROM exch.ExchangeLink
    WHERE UserID = @UserID
GO

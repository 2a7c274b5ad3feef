IF OBJECT_ID('exch.UpdateExchangeLink') IS NOT NULL
    DROP PROCEDURE exch.UpdateExchangeLink
GO
CREATE PROCEDURE exch.UpdateExchangeLink
    @UserID int, @ItemID int, @ClassName nvarchar(50), @ExchangeID nvarchar(512), @Data nvarchar(max), @SyncTime datetime
AS
    UPDATE exch.ExchangeLink
    SET ExchangeID = @ExchangeID, Data = @Data, SyncTime = @SyncTime
    WHERE UserID = @UserID AND ItemID = @ItemID AND ClassName = @ClassName
GO

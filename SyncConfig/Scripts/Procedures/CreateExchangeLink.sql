IF OBJECT_ID('exch.CreateExchangeLink') IS NOT NULL
    DROP PROCEDURE exch.CreateExchangeLink
GO
CREATE PROCEDURE exch.CreateExchangeLink
    @UserID int, @ItemID int, @ClassName nvarchar(50), @ExchangeID nvarchar(512), @Data nvarchar(max), @SyncTime datetime
AS
    INSERT INTO exch.ExchangeLink (UserID, ItemID, ClassName, ExchangeID, Data, SyncTime)
    VALUES (@UserID, @ItemID, @ClassName, @ExchangeID, @Data, @SyncTime)
GO

IF OBJECT_ID('exch.DeleteExchangeLink') IS NOT NULL
    DROP PROCEDURE exch.DeleteExchangeLink
GO
CREATE PROCEDURE exch.DeleteExchangeLink
    @UserID int, @ItemID int, @ClassName nvarchar(50)
AS
    DELETE FROM exch.ExchangeLink
    WHERE UserID = @UserID AND ItemID = @ItemID AND ClassName = @ClassName
GO

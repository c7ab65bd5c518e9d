-- Gives the next bill number of a voucher type on a date, in its plainest form:
-- <type>-<yyyyMMdd>-<4-digit sequence> after the last one FZModifyVchnumber counted in VchNumberSeq.
CREATE PROCEDURE FN_VchNumber_Get @VchType int, @Date varchar(20), @BranchId varchar(50) = '', @PCName varchar(100) = '',
  @IsMustNoSame int = 0, @Number nvarchar(200) OUTPUT
AS
BEGIN
  DECLARE @No int
  SELECT @No = LastNo FROM VchNumberSeq WHERE VchType = @VchType AND [Date] = @Date
  SET @No = ISNULL(@No, 0) + 1
  SET @Number = CAST(@VchType AS varchar(10)) + '-' + REPLACE(@Date, '-', '') + '-' + RIGHT('0000' + CAST(@No AS varchar(10)), 4)
END

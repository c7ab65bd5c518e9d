-- Counts a bill number of a voucher type on a date as used, in its plainest form (VchNumberSeq).
CREATE PROCEDURE FZModifyVchnumber @nVchtype int, @Date varchar(20)
AS
BEGIN
  IF EXISTS (SELECT 1 FROM VchNumberSeq WHERE VchType = @nVchtype AND [Date] = @Date)
    UPDATE VchNumberSeq SET LastNo = LastNo + 1 WHERE VchType = @nVchtype AND [Date] = @Date
  ELSE
    INSERT INTO VchNumberSeq (VchType, [Date], LastNo) VALUES (@nVchtype, @Date, 1)
END

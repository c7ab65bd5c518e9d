-- Moves the stock of a bill, in its plainest form: each size row of bill @vchcode in @tbname goes
-- into (voucher types 34, 45, 252, 14) or out of (others) its line's stock in Goodsstockdetail; a
-- transfer (SendBill) goes out of the line's stock into the header's KtypeId2. Stock that would go
-- below zero fails it: RETURN -1 with the reason in column errormessage.
CREATE PROCEDURE BillInOrOut @tvpVchcodeList_Typeid tvpVchcodeList_Typeid READONLY, @vchcode bigint, @tbname varchar(50),
  @newvchcode varchar(max) = '', @operator varchar(50) = ''
AS
BEGIN
  DECLARE @VchType int
  DECLARE @Sign int
  DECLARE @KtypeId2 varchar(50)
  IF @tbname = 'BuyBill'
  BEGIN
    SELECT @VchType = VchType, @KtypeId2 = KtypeId2 FROM BuyBill WHERE Vchcode = @vchcode
  END
  ELSE IF @tbname = 'SaleBill'
  BEGIN
    SELECT @VchType = VchType, @KtypeId2 = KtypeId2 FROM SaleBill WHERE Vchcode = @vchcode
  END
  ELSE IF @tbname = 'StockBill'
  BEGIN
    SELECT @VchType = VchType, @KtypeId2 = KtypeId2 FROM StockBill WHERE Vchcode = @vchcode
  END
  ELSE IF @tbname = 'SendBill'
  BEGIN
    SELECT @VchType = VchType, @KtypeId2 = KtypeId2 FROM SendBill WHERE Vchcode = @vchcode
  END
  IF @VchType IS NULL
  BEGIN
    SELECT N'单据不存在' AS errormessage
    RETURN -1
  END
  SET @Sign = CASE WHEN @VchType IN (34, 45, 252, 14) THEN 1 ELSE -1 END
  IF @tbname = 'BuyBill'
  BEGIN
    INSERT INTO Goodsstockdetail (ptypeid, ktypeid, ColorID, SizeId, Qty)
      SELECT DISTINCT b.PtypeId, b.KtypeId, b.Colorid, d.SizeID, 0 FROM BuyBillData b INNER JOIN BuyBillDataDetail d ON d.Vchcode = b.Vchcode AND d.DlyOrder = b.DlyOrder WHERE b.Vchcode = @vchcode
        AND NOT EXISTS (SELECT 1 FROM Goodsstockdetail g WHERE g.ptypeid = b.PtypeId AND g.ktypeid = b.KtypeId AND g.ColorID = b.Colorid AND g.SizeId = d.SizeID)
    UPDATE Goodsstockdetail SET Qty = Qty + @Sign * ISNULL((SELECT SUM(d.Qty) FROM BuyBillData b INNER JOIN BuyBillDataDetail d ON d.Vchcode = b.Vchcode AND d.DlyOrder = b.DlyOrder WHERE b.Vchcode = @vchcode
        AND b.PtypeId = Goodsstockdetail.ptypeid AND b.KtypeId = Goodsstockdetail.ktypeid AND b.Colorid = Goodsstockdetail.ColorID AND d.SizeID = Goodsstockdetail.SizeId), 0)
  END
  ELSE IF @tbname = 'SaleBill'
  BEGIN
    INSERT INTO Goodsstockdetail (ptypeid, ktypeid, ColorID, SizeId, Qty)
      SELECT DISTINCT b.PtypeId, b.KtypeId, b.Colorid, d.SizeID, 0 FROM SaleBillData b INNER JOIN SaleBillDataDetail d ON d.Vchcode = b.Vchcode AND d.DlyOrder = b.DlyOrder WHERE b.Vchcode = @vchcode
        AND NOT EXISTS (SELECT 1 FROM Goodsstockdetail g WHERE g.ptypeid = b.PtypeId AND g.ktypeid = b.KtypeId AND g.ColorID = b.Colorid AND g.SizeId = d.SizeID)
    UPDATE Goodsstockdetail SET Qty = Qty + @Sign * ISNULL((SELECT SUM(d.Qty) FROM SaleBillData b INNER JOIN SaleBillDataDetail d ON d.Vchcode = b.Vchcode AND d.DlyOrder = b.DlyOrder WHERE b.Vchcode = @vchcode
        AND b.PtypeId = Goodsstockdetail.ptypeid AND b.KtypeId = Goodsstockdetail.ktypeid AND b.Colorid = Goodsstockdetail.ColorID AND d.SizeID = Goodsstockdetail.SizeId), 0)
  END
  ELSE IF @tbname = 'StockBill'
  BEGIN
    INSERT INTO Goodsstockdetail (ptypeid, ktypeid, ColorID, SizeId, Qty)
      SELECT DISTINCT b.PtypeId, b.KtypeId, b.Colorid, d.SizeID, 0 FROM StockBillData b INNER JOIN StockBillDataDetail d ON d.Vchcode = b.Vchcode AND d.DlyOrder = b.DlyOrder WHERE b.Vchcode = @vchcode
        AND NOT EXISTS (SELECT 1 FROM Goodsstockdetail g WHERE g.ptypeid = b.PtypeId AND g.ktypeid = b.KtypeId AND g.ColorID = b.Colorid AND g.SizeId = d.SizeID)
    UPDATE Goodsstockdetail SET Qty = Qty + @Sign * ISNULL((SELECT SUM(d.Qty) FROM StockBillData b INNER JOIN StockBillDataDetail d ON d.Vchcode = b.Vchcode AND d.DlyOrder = b.DlyOrder WHERE b.Vchcode = @vchcode
        AND b.PtypeId = Goodsstockdetail.ptypeid AND b.KtypeId = Goodsstockdetail.ktypeid AND b.Colorid = Goodsstockdetail.ColorID AND d.SizeID = Goodsstockdetail.SizeId), 0)
  END
  ELSE IF @tbname = 'SendBill'
  BEGIN
    INSERT INTO Goodsstockdetail (ptypeid, ktypeid, ColorID, SizeId, Qty)
      SELECT DISTINCT b.PtypeId, b.KtypeId, b.Colorid, d.SizeID, 0 FROM SendBillData b INNER JOIN SendBillDataDetail d ON d.Vchcode = b.Vchcode AND d.DlyOrder = b.DlyOrder WHERE b.Vchcode = @vchcode
        AND NOT EXISTS (SELECT 1 FROM Goodsstockdetail g WHERE g.ptypeid = b.PtypeId AND g.ktypeid = b.KtypeId AND g.ColorID = b.Colorid AND g.SizeId = d.SizeID)
    UPDATE Goodsstockdetail SET Qty = Qty + @Sign * ISNULL((SELECT SUM(d.Qty) FROM SendBillData b INNER JOIN SendBillDataDetail d ON d.Vchcode = b.Vchcode AND d.DlyOrder = b.DlyOrder WHERE b.Vchcode = @vchcode
        AND b.PtypeId = Goodsstockdetail.ptypeid AND b.KtypeId = Goodsstockdetail.ktypeid AND b.Colorid = Goodsstockdetail.ColorID AND d.SizeID = Goodsstockdetail.SizeId), 0)
    INSERT INTO Goodsstockdetail (ptypeid, ktypeid, ColorID, SizeId, Qty)
      SELECT DISTINCT b.PtypeId, @KtypeId2, b.Colorid, d.SizeID, 0 FROM SendBillData b INNER JOIN SendBillDataDetail d ON d.Vchcode = b.Vchcode AND d.DlyOrder = b.DlyOrder WHERE b.Vchcode = @vchcode
        AND NOT EXISTS (SELECT 1 FROM Goodsstockdetail g WHERE g.ptypeid = b.PtypeId AND g.ktypeid = @KtypeId2 AND g.ColorID = b.Colorid AND g.SizeId = d.SizeID)
    UPDATE Goodsstockdetail SET Qty = Qty + 1 * ISNULL((SELECT SUM(d.Qty) FROM SendBillData b INNER JOIN SendBillDataDetail d ON d.Vchcode = b.Vchcode AND d.DlyOrder = b.DlyOrder WHERE b.Vchcode = @vchcode
        AND b.PtypeId = Goodsstockdetail.ptypeid AND @KtypeId2 = Goodsstockdetail.ktypeid AND b.Colorid = Goodsstockdetail.ColorID AND d.SizeID = Goodsstockdetail.SizeId), 0)
  END
  IF EXISTS (SELECT 1 FROM Goodsstockdetail WHERE Qty < 0)
  BEGIN
    SELECT N'库存不足' AS errormessage
    RETURN -1
  END
  RETURN 0
END

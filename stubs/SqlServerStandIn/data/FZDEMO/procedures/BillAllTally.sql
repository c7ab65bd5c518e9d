-- Posts a bill, in its plainest form: bill @vchcode in @tbname and its rows are marked posted
-- (Draft 0, IfTally 1).
CREATE PROCEDURE BillAllTally @tvpMoneyBillA tvpMoneyBillA READONLY, @tvpCarriageBill tvpCarriageBill READONLY, @vchcode bigint,
  @tbname varchar(50), @operator varchar(50) = '', @newvchcode varchar(max) = ''
AS
BEGIN
  IF NOT EXISTS (SELECT 1 FROM BuyBill WHERE Vchcode = @vchcode UNION ALL SELECT 1 FROM SaleBill WHERE Vchcode = @vchcode
    UNION ALL SELECT 1 FROM StockBill WHERE Vchcode = @vchcode UNION ALL SELECT 1 FROM SendBill WHERE Vchcode = @vchcode)
  BEGIN
    SELECT N'单据不存在' AS errormessage
    RETURN -1
  END
  IF @tbname = 'BuyBill'
  BEGIN
    UPDATE BuyBill SET Draft = 0, IfTally = 1 WHERE Vchcode = @vchcode
    UPDATE BuyBillData SET Draft = 0 WHERE Vchcode = @vchcode
    UPDATE BuyBillDataDetail SET Draft = 0 WHERE Vchcode = @vchcode
    UPDATE BuyBillA SET Draft = 0 WHERE VchCode = @vchcode
  END
  ELSE IF @tbname = 'SaleBill'
  BEGIN
    UPDATE SaleBill SET Draft = 0, IfTally = 1 WHERE Vchcode = @vchcode
    UPDATE SaleBillData SET Draft = 0 WHERE Vchcode = @vchcode
    UPDATE SaleBillDataDetail SET Draft = 0 WHERE Vchcode = @vchcode
    UPDATE SaleBillA SET Draft = 0 WHERE VchCode = @vchcode
  END
  ELSE IF @tbname = 'StockBill'
  BEGIN
    UPDATE StockBill SET Draft = 0, IfTally = 1 WHERE Vchcode = @vchcode
    UPDATE StockBillData SET Draft = 0 WHERE Vchcode = @vchcode
    UPDATE StockBillDataDetail SET Draft = 0 WHERE Vchcode = @vchcode
    UPDATE StockBillA SET Draft = 0 WHERE VchCode = @vchcode
  END
  ELSE IF @tbname = 'SendBill'
  BEGIN
    UPDATE SendBill SET Draft = 0, IfTally = 1 WHERE Vchcode = @vchcode
    UPDATE SendBillData SET Draft = 0 WHERE Vchcode = @vchcode
    UPDATE SendBillDataDetail SET Draft = 0 WHERE Vchcode = @vchcode
    UPDATE SendBillA SET Draft = 0 WHERE VchCode = @vchcode
  END
  RETURN 0
END

-- Stores a bill, in its plainest form: the header, goods lines, size rows and account rows from
-- the table-valued parameters go into @TbName and its Data, DataDetail and A tables; each goods
-- line gets DlyOrder = PHRows, which ties its size rows to it. The unique-code and freight rows are
-- accepted and not kept. A negative RETURN comes with the reason in column ErrorMessage.
CREATE PROCEDURE SaveAllBill @tvpBill tvpBill READONLY, @tvpBillData tvpBillData READONLY, @tvpBillDataDetail tvpBillDataDetail READONLY,
  @tvpMoneyBillA tvpMoneyBillA READONLY, @tvpPtypeUniqueCode tvpPtypeUniqueCode READONLY, @tvpCarriageBill tvpCarriageBill READONLY,
  @Operator varchar(50) = '', @TbName varchar(50)
AS
BEGIN
  DECLARE @Vchcode bigint
  SELECT @Vchcode = Vchcode FROM @tvpBill
  IF @Vchcode IS NULL
  BEGIN
    SELECT N'单据没有表头' AS ErrorMessage
    RETURN -1
  END
  IF @TbName = 'BuyBill'
  BEGIN
    INSERT INTO BuyBill SELECT * FROM @tvpBill
    INSERT INTO BuyBillData SELECT *, 0 FROM @tvpBillData
    INSERT INTO BuyBillDataDetail SELECT * FROM @tvpBillDataDetail
    INSERT INTO BuyBillA SELECT * FROM @tvpMoneyBillA
    UPDATE BuyBillData SET DlyOrder = PHRows WHERE Vchcode = @Vchcode
    UPDATE BuyBillDataDetail SET DlyOrder = PHRows WHERE Vchcode = @Vchcode
  END
  ELSE IF @TbName = 'SaleBill'
  BEGIN
    INSERT INTO SaleBill SELECT * FROM @tvpBill
    INSERT INTO SaleBillData SELECT *, 0 FROM @tvpBillData
    INSERT INTO SaleBillDataDetail SELECT * FROM @tvpBillDataDetail
    INSERT INTO SaleBillA SELECT * FROM @tvpMoneyBillA
    UPDATE SaleBillData SET DlyOrder = PHRows WHERE Vchcode = @Vchcode
    UPDATE SaleBillDataDetail SET DlyOrder = PHRows WHERE Vchcode = @Vchcode
  END
  ELSE IF @TbName = 'StockBill'
  BEGIN
    INSERT INTO StockBill SELECT * FROM @tvpBill
    INSERT INTO StockBillData SELECT *, 0 FROM @tvpBillData
    INSERT INTO StockBillDataDetail SELECT * FROM @tvpBillDataDetail
    INSERT INTO StockBillA SELECT * FROM @tvpMoneyBillA
    UPDATE StockBillData SET DlyOrder = PHRows WHERE Vchcode = @Vchcode
    UPDATE StockBillDataDetail SET DlyOrder = PHRows WHERE Vchcode = @Vchcode
  END
  ELSE IF @TbName = 'SendBill'
  BEGIN
    INSERT INTO SendBill SELECT * FROM @tvpBill
    INSERT INTO SendBillData SELECT *, 0 FROM @tvpBillData
    INSERT INTO SendBillDataDetail SELECT * FROM @tvpBillDataDetail
    INSERT INTO SendBillA SELECT * FROM @tvpMoneyBillA
    UPDATE SendBillData SET DlyOrder = PHRows WHERE Vchcode = @Vchcode
    UPDATE SendBillDataDetail SET DlyOrder = PHRows WHERE Vchcode = @Vchcode
  END
  ELSE
  BEGIN
    SELECT N'不支持的单据表' AS ErrorMessage
    RETURN -1
  END
  RETURN 0
END

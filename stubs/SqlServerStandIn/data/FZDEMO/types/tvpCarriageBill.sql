-- Table type of SaveAllBill's parameter @tvpCarriageBill: the columns of GoodsBillData.Create_tvpCarriageBill, in order.
CREATE TYPE tvpCarriageBill AS TABLE (Vchcode nvarchar(100), PayMode int, IsDSK bit, CarriageTotal nvarchar(100), BtypeID nvarchar(100), TrackNumber nvarchar(100), Atypeid nvarchar(100), AtypeTotal nvarchar(100), dskTotal nvarchar(100))

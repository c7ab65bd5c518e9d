-- Table type of SaveAllBill's parameter @tvpPtypeUniqueCode: the columns of GoodsBillData.Create_tvpPtypeUniqueCode, in order.
CREATE TYPE tvpPtypeUniqueCode AS TABLE (VchCode nvarchar(100), PtypeID nvarchar(100), ColorID int, SizeID int, UniqueCode nvarchar(100), dlyorder int, TracePrice nvarchar(100), TraceDisCount nvarchar(100), Tax nvarchar(100), TaxPrice nvarchar(100))

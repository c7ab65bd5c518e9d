-- Table type of BillInOrOut's parameter @tvpVchcodeList_Typeid (OrderLogic.CreateTable_tvpVchcodeList_Typeid).
CREATE TYPE tvpVchcodeList_Typeid AS TABLE (did int, branchid varchar(50), typeid varchar(50), vchcode varchar(50), billnumber varchar(50))

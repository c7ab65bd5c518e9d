-- FZDEMO: a small ERP account-set database for the EvdaTra plug-in (006), run by the SQL Server
-- stand-in at start. Only the tables and columns EvdaTra's functions read and write, with a few
-- demo rows: three branches (one not opened) with their staff, stocks, partners, departments and
-- shops; goods with colours, sizes and stock; member cards; orders and draft bills.

CREATE TABLE sysdata (subname varchar(50) NOT NULL, subvalue varchar(200) NULL)
INSERT INTO sysdata (subname, subvalue) VALUES ('IssueVersion', 'FZ.NET 9.0-1')
INSERT INTO sysdata (subname, subvalue) VALUES ('posMode', '0')
GO

CREATE TABLE branch (
  BranchID varchar(50) NOT NULL PRIMARY KEY, ParID varchar(50) NULL, UserCode nvarchar(50) NULL, FullName nvarchar(100) NULL,
  Comment nvarchar(200) NULL, Deleted bit NOT NULL DEFAULT 0, rec int NOT NULL, UpdateTag int NOT NULL DEFAULT 0,
  sonnum int NOT NULL DEFAULT 0, iniover int NOT NULL DEFAULT 0, btypeid varchar(50) NULL)
INSERT INTO branch (BranchID, ParID, UserCode, FullName, Comment, Deleted, rec, UpdateTag, sonnum, iniover, btypeid) VALUES ('00001', '00000', 'B01', N'总部', N'', 0, 1, 3, 0, 1, '00001')
INSERT INTO branch (BranchID, ParID, UserCode, FullName, Comment, Deleted, rec, UpdateTag, sonnum, iniover, btypeid) VALUES ('00002', '00000', 'B02', N'东城店', N'门店', 0, 2, 5, 0, 1, '00002')
INSERT INTO branch (BranchID, ParID, UserCode, FullName, Comment, Deleted, rec, UpdateTag, sonnum, iniover, btypeid) VALUES ('00003', '00000', 'B03', N'西城店', N'未开账', 1, 3, 7, 0, 0, '00002')
GO

CREATE TABLE employee (
  TypeId varchar(50) NOT NULL PRIMARY KEY, ParID varchar(50) NULL, FullName nvarchar(100) NULL, UserCode nvarchar(50) NULL,
  BranchID varchar(50) NULL, Deleted bit NOT NULL DEFAULT 0, Rec int NOT NULL, UpdateTag int NOT NULL DEFAULT 0)
INSERT INTO employee (TypeId, ParID, FullName, UserCode, BranchID, Deleted, Rec, UpdateTag) VALUES ('00000', '', N'系统', 'SYS', '00001', 0, 1, 1)
INSERT INTO employee (TypeId, ParID, FullName, UserCode, BranchID, Deleted, Rec, UpdateTag) VALUES ('00001', '00000', N'张三', 'E01', '00001', 0, 2, 2)
INSERT INTO employee (TypeId, ParID, FullName, UserCode, BranchID, Deleted, Rec, UpdateTag) VALUES ('00002', '00000', N'李四', 'E02', '00002', 0, 3, 4)
GO

CREATE TABLE atype (TypeID varchar(50) NOT NULL, ParID varchar(50) NULL, FullName nvarchar(100) NULL, BranchID varchar(50) NULL)
INSERT INTO atype (TypeID, ParID, FullName, BranchID) VALUES ('000010000300001', '0000100003', N'现金', '00001')
INSERT INTO atype (TypeID, ParID, FullName, BranchID) VALUES ('000010000400001', '0000100004', N'工商银行', '00001')
INSERT INTO atype (TypeID, ParID, FullName, BranchID) VALUES ('0000100005', '00001', N'应收账款', '00001')
INSERT INTO atype (TypeID, ParID, FullName, BranchID) VALUES ('000010000300002', '0000100003', N'门店现金', '00002')
GO

CREATE TABLE stock (
  TypeID varchar(50) NOT NULL PRIMARY KEY, ParID varchar(50) NULL, FullName nvarchar(100) NULL, UserCode nvarchar(50) NULL,
  Comment nvarchar(200) NULL, IsDefault bit NOT NULL DEFAULT 0, Deleted bit NOT NULL DEFAULT 0, BranchID varchar(50) NULL)
INSERT INTO stock (TypeID, ParID, FullName, UserCode, Comment, IsDefault, Deleted, BranchID) VALUES ('00001', '00000', N'总仓', 'K01', N'', 1, 0, '00001')
INSERT INTO stock (TypeID, ParID, FullName, UserCode, Comment, IsDefault, Deleted, BranchID) VALUES ('00002', '00000', N'次品仓', 'K02', N'', 0, 0, '00001')
INSERT INTO stock (TypeID, ParID, FullName, UserCode, Comment, IsDefault, Deleted, BranchID) VALUES ('00003', '00000', N'东城仓', 'K03', N'', 1, 0, '00002')
GO

CREATE TABLE btype (
  TypeId varchar(50) NOT NULL PRIMARY KEY, ParID varchar(50) NULL, UserCode nvarchar(50) NULL, FullName nvarchar(100) NULL,
  Comment nvarchar(200) NULL, Deleted bit NOT NULL DEFAULT 0, BranchID varchar(50) NULL)
INSERT INTO btype (TypeId, ParID, UserCode, FullName, Comment, Deleted, BranchID) VALUES ('00001', '00000', 'C01', N'华丰服饰', N'供应商', 0, '00001')
INSERT INTO btype (TypeId, ParID, UserCode, FullName, Comment, Deleted, BranchID) VALUES ('00002', '00000', 'C02', N'零售客户', N'', 0, '00001')
INSERT INTO btype (TypeId, ParID, UserCode, FullName, Comment, Deleted, BranchID) VALUES ('00003', '00000', 'C03', N'东城客户', N'', 0, '00002')
GO

CREATE TABLE department (
  TypeId varchar(50) NOT NULL PRIMARY KEY, UserCode nvarchar(50) NULL, FullName nvarchar(100) NULL, Parid varchar(50) NULL,
  SonCount int NOT NULL DEFAULT 0, BranchID varchar(50) NULL, Deleted bit NOT NULL DEFAULT 0)
INSERT INTO department (TypeId, UserCode, FullName, Parid, SonCount, BranchID, Deleted) VALUES ('00001', 'D01', N'销售部', '00000', 0, '00001', 0)
INSERT INTO department (TypeId, UserCode, FullName, Parid, SonCount, BranchID, Deleted) VALUES ('00002', 'D02', N'采购部', '00000', 0, '00001', 0)
INSERT INTO department (TypeId, UserCode, FullName, Parid, SonCount, BranchID, Deleted) VALUES ('00003', 'D03', N'旧部门', '00000', 0, '00001', 1)
GO

CREATE TABLE shop (ShopId int NOT NULL PRIMARY KEY, ShopCode nvarchar(50) NULL, ShopName nvarchar(100) NULL, Start int NOT NULL DEFAULT 2, Branchid varchar(50) NULL)
INSERT INTO shop (ShopId, ShopCode, ShopName, Start, Branchid) VALUES (1, 'S01', N'东城一店', 2, '00002')
INSERT INTO shop (ShopId, ShopCode, ShopName, Start, Branchid) VALUES (2, 'S02', N'东城二店', 1, '00002')
GO

CREATE TABLE Brand (TypeId varchar(50) NOT NULL PRIMARY KEY, Name nvarchar(100) NULL, SonCount int NOT NULL DEFAULT 0, Deleted bit NOT NULL DEFAULT 0)
INSERT INTO Brand (TypeId, Name, SonCount, Deleted) VALUES ('00001', N'品牌', 2, 0)
INSERT INTO Brand (TypeId, Name, SonCount, Deleted) VALUES ('0000100001', N'春风', 0, 0)
INSERT INTO Brand (TypeId, Name, SonCount, Deleted) VALUES ('0000100002', N'秋水', 0, 0)
INSERT INTO Brand (TypeId, Name, SonCount, Deleted) VALUES ('0000100003', N'旧品牌', 0, 1)
GO

CREATE TABLE AssistType (TypeID int NOT NULL PRIMARY KEY, TypeName nvarchar(50) NULL)
INSERT INTO AssistType (TypeID, TypeName) VALUES (1, N'季节')
INSERT INTO AssistType (TypeID, TypeName) VALUES (2, N'面料')
CREATE TABLE AssistAttribute (AttributeId int NOT NULL PRIMARY KEY, UserName nvarchar(50) NULL, TypeID int NOT NULL)
INSERT INTO AssistAttribute (AttributeId, UserName, TypeID) VALUES (1, N'春季', 1)
INSERT INTO AssistAttribute (AttributeId, UserName, TypeID) VALUES (2, N'夏季', 1)
INSERT INTO AssistAttribute (AttributeId, UserName, TypeID) VALUES (3, N'棉', 2)
GO

CREATE TABLE Size (SizeId int NOT NULL PRIMARY KEY, Name nvarchar(50) NULL)
INSERT INTO Size (SizeId, Name) VALUES (1, 'S')
INSERT INTO Size (SizeId, Name) VALUES (2, 'M')
INSERT INTO Size (SizeId, Name) VALUES (3, 'L')
CREATE TABLE Color (ColorID int NOT NULL PRIMARY KEY, Name nvarchar(50) NULL)
INSERT INTO Color (ColorID, Name) VALUES (1, N'红')
INSERT INTO Color (ColorID, Name) VALUES (2, N'蓝')
GO

CREATE TABLE ptype (
  typeid varchar(50) NOT NULL PRIMARY KEY, sonnum int NOT NULL DEFAULT 0, stop int NOT NULL DEFAULT 0, ifaudit int NOT NULL DEFAULT 1,
  Deleted bit NOT NULL DEFAULT 0, Stocktype int NOT NULL DEFAULT 0, UpdateTag int NOT NULL DEFAULT 0, BrandID varchar(50) NULL,
  ValidDay int NOT NULL DEFAULT 0, RetailPrice money NOT NULL DEFAULT 0, UserCode nvarchar(50) NULL, BarCode nvarchar(50) NULL,
  Fullname nvarchar(100) NULL, Unit1 nvarchar(20) NULL, UseGoodNumber int NOT NULL DEFAULT 0, UseGoodValidDate int NOT NULL DEFAULT 0,
  unitrate1 decimal(18,4) NOT NULL DEFAULT 1)
INSERT INTO ptype (typeid, sonnum, stop, ifaudit, Deleted, Stocktype, UpdateTag, BrandID, ValidDay, RetailPrice, UserCode, BarCode, Fullname, Unit1) VALUES ('00000', 2, 0, 1, 0, 0, 1, '', 0, 0, 'ROOT', '', N'全部商品', '')
INSERT INTO ptype (typeid, sonnum, stop, ifaudit, Deleted, Stocktype, UpdateTag, BrandID, ValidDay, RetailPrice, UserCode, BarCode, Fullname, Unit1) VALUES ('0000100001', 0, 0, 1, 0, 0, 10, '0000100001', 0, 199, 'P001', '6900001', N'衬衫', N'件')
INSERT INTO ptype (typeid, sonnum, stop, ifaudit, Deleted, Stocktype, UpdateTag, BrandID, ValidDay, RetailPrice, UserCode, BarCode, Fullname, Unit1) VALUES ('0000100002', 0, 0, 1, 0, 0, 11, '0000100002', 365, 299.5, 'P002', '6900002', N'长裤', N'条')
INSERT INTO ptype (typeid, sonnum, stop, ifaudit, Deleted, Stocktype, UpdateTag, BrandID, ValidDay, RetailPrice, UserCode, BarCode, Fullname, Unit1) VALUES ('0000100003', 0, 0, 1, 0, 3, 12, '0000100001', 0, 9.9, 'P003', '6900003', N'特价袜', N'双')
CREATE TABLE PtypeAttribute (AttributeID int NOT NULL, PtypeId varchar(50) NOT NULL)
INSERT INTO PtypeAttribute (AttributeID, PtypeId) VALUES (1, '0000100001')
INSERT INTO PtypeAttribute (AttributeID, PtypeId) VALUES (3, '0000100001')
CREATE TABLE PtypeColor (ptypeid varchar(50) NOT NULL, ColorId int NOT NULL)
INSERT INTO PtypeColor (ptypeid, ColorId) VALUES ('0000100001', 1)
INSERT INTO PtypeColor (ptypeid, ColorId) VALUES ('0000100001', 2)
INSERT INTO PtypeColor (ptypeid, ColorId) VALUES ('0000100002', 2)
CREATE TABLE PtypeSize (ptypeid varchar(50) NOT NULL, SizeId int NOT NULL)
INSERT INTO PtypeSize (ptypeid, SizeId) VALUES ('0000100001', 1)
INSERT INTO PtypeSize (ptypeid, SizeId) VALUES ('0000100001', 2)
INSERT INTO PtypeSize (ptypeid, SizeId) VALUES ('0000100002', 3)
CREATE TABLE Goodsstockdetail (ptypeid varchar(50) NOT NULL, ktypeid varchar(50) NOT NULL, ColorID int NOT NULL, SizeId int NOT NULL, Qty decimal(18,4) NOT NULL DEFAULT 0)
INSERT INTO Goodsstockdetail (ptypeid, ktypeid, ColorID, SizeId, Qty) VALUES ('0000100001', '00001', 1, 1, 5)
INSERT INTO Goodsstockdetail (ptypeid, ktypeid, ColorID, SizeId, Qty) VALUES ('0000100001', '00003', 1, 1, 2)
INSERT INTO Goodsstockdetail (ptypeid, ktypeid, ColorID, SizeId, Qty) VALUES ('0000100001', '00001', 2, 2, 4)
INSERT INTO Goodsstockdetail (ptypeid, ktypeid, ColorID, SizeId, Qty) VALUES ('0000100002', '00001', 2, 3, 8)
GO

CREATE TABLE VipCardTypes (OrderID int NOT NULL PRIMARY KEY, Name nvarchar(50) NULL, isStop int NOT NULL DEFAULT 1)
INSERT INTO VipCardTypes (OrderID, Name, isStop) VALUES (1, N'普通卡', 1)
INSERT INTO VipCardTypes (OrderID, Name, isStop) VALUES (2, N'金卡', 1)
INSERT INTO VipCardTypes (OrderID, Name, isStop) VALUES (3, N'停用卡', 0)
GO

CREATE TABLE vipcards (
  CardID int NOT NULL PRIMARY KEY, cardno varchar(50) NOT NULL, HolderName nvarchar(50) NULL, HolderPY varchar(50) NULL,
  HolderTel varchar(50) NULL, HolderID varchar(50) NULL, Birthday varchar(20) NULL, HandOutDate varchar(20) NULL,
  Email varchar(100) NULL, Sex nvarchar(2) NULL, HolderAdd nvarchar(200) NULL, Holderwork nvarchar(100) NULL, Comment nvarchar(200) NULL,
  AllConsume decimal(18,2) NOT NULL DEFAULT 0, AllIntegral decimal(18,2) NOT NULL DEFAULT 0, [PassWord] nvarchar(100) NULL,
  HandOutDept varchar(50) NULL, shopid int NULL, CardTypeID int NULL,
  CardState smallint NOT NULL DEFAULT 1, SaveMoneyValidDate varchar(20) NULL, VipRefID int NOT NULL DEFAULT 0,
  Etypeid varchar(50) NULL, AllowdibsMoney int NOT NULL DEFAULT 0, AllowOwed int NOT NULL DEFAULT 0, mmheight decimal(18,2) NULL,
  mmweight decimal(18,2) NULL, commonbrand nvarchar(50) NULL, lovecolor nvarchar(50) NULL, bodytype nvarchar(50) NULL,
  buytype nvarchar(50) NULL, saletype int NULL, edd varchar(20) NULL, guoming nvarchar(50) NULL, UpdateTag int NOT NULL DEFAULT 0)
INSERT INTO vipcards (CardID, cardno, HolderName, HolderPY, HolderTel, HolderID, Birthday, HandOutDate, Sex, AllConsume, AllIntegral, [PassWord], HandOutDept, shopid, CardTypeID, CardState, SaveMoneyValidDate, VipRefID, AllowdibsMoney, AllowOwed, saletype, UpdateTag)
  VALUES (1, 'V0001', N'王芳', 'WF', '13800000001', '110101199001011234', '1990-01-01', '2024-03-01', N'女', 1200.5, 120, NULL, '00002', 1, 1, 1, '2030-12-31', 0, 500, 0, 2, 20)
INSERT INTO vipcards (CardID, cardno, HolderName, HolderPY, HolderTel, HolderID, Birthday, HandOutDate, Sex, AllConsume, AllIntegral, [PassWord], HandOutDept, shopid, CardTypeID, CardState, SaveMoneyValidDate, VipRefID, AllowdibsMoney, AllowOwed, saletype, UpdateTag)
  VALUES (2, 'V0002', N'赵强', 'ZQ', '13900000002', '110101198502021234', '1985-02-02', '2024-05-01', N'男', 300, 30, NULL, '00002', 2, 2, 1, '2030-12-31', 1, 0, 100, 1, 21)
CREATE TABLE VipCardsGraph (CardNo varchar(50) NOT NULL, Graph varbinary(max) NULL)
GO
-- The goods bills: header, goods lines (DlyOrder), size rows and account rows of each bill table;
-- their columns follow the table types SaveAllBill stores, typed as the readers read them.
CREATE TABLE BuyBill (BillType tinyint, VchType int, Vchcode bigint, Draft int, Redold nvarchar(100), [Date] nvarchar(100), Number nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), BranchId2 nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), KtypeId2 nvarchar(100), IfCheck nvarchar(100), Checke nvarchar(100), Period smallint, RedWord nvarchar(100), Account nvarchar(100), InputNo nvarchar(100), Qty decimal(18,4), Total decimal(18,4), InvoiceTag int, InvoiceTotal decimal(18,4), Dtypeid nvarchar(100), VipCardID int, VipDiscount decimal(18,4), BarterType int, InputNO1 nvarchar(100), InputNO2 nvarchar(100), InputNO3 nvarchar(100), InputNO4 nvarchar(100), InputNO5 nvarchar(100), CheckAndAccept int, IfTally bit, LimitTime nvarchar(100), DlyVchcode bigint, ZdDiscount decimal(18,4), ZdDiscountprice decimal(18,4), Preferential decimal(18,4), AcceptState nvarchar(100), AtypeId nvarchar(100), AtypeTotal decimal(18,4), ExpandId nvarchar(100), BackMoney decimal(18,4), IsExported bit, Flag int, YSYFTotal decimal(18,4), ForeignVchcode bigint, AccountTime datetime, SiteId int, RetailBackFlag bit, CurrUnDoIntegral decimal(18,4), LastUnDoIntegral decimal(18,4), VerifyFlow int, LJYSYFTotal decimal(18,4), ForeVIPBalance decimal(18,4), OrderList nvarchar(500), Summary nvarchar(500), SkipFlag bit, Comment nvarchar(500), Xw_Vsf1 nvarchar(100), Xw_Vsf2 nvarchar(100), Xw_Vsf3 nvarchar(100), Xw_Vsf4 nvarchar(100), Xw_Vsf5 nvarchar(100), BtypeId2 nvarchar(100), BranchId3 nvarchar(100), PHID int, PrintNum int, checkdate datetime, TypeItem tinyint, SourceVchType int, BillSource nvarchar(100), OgnVchCode nvarchar(100), NtfList nvarchar(500), Transit nvarchar(100), [Address] nvarchar(500), LinkMan nvarchar(100), LinkTel nvarchar(100), CreateDate datetime, Ems nvarchar(100), EMSAddTel nvarchar(100))
CREATE TABLE BuyBillData (BillType tinyint, Vchcode bigint, Vchtype int, Draft int, DlyOrder int, RedOld nvarchar(100), RedWord nvarchar(100), AtypeId nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), PtypeId nvarchar(100), Qty decimal(18,4), Discount decimal(18,4), DiscountPrice decimal(18,4), CostPrice decimal(18,4), CostTotal decimal(18,4), Retailprice decimal(18,4), Price decimal(18,4), Total decimal(18,4), TaxPrice decimal(18,4), TaxTotal decimal(18,4), [Date] nvarchar(100), Usedtype nvarchar(100), Period int, Tax_total decimal(18,4), Tax decimal(18,4), DiscountTotal decimal(18,4), CostMode int, Unit int, WLDZGroup int, PDetail int, Dtypeid nvarchar(100), InvoiceTag int, InvoiceTotal decimal(18,4), ZdDiscount decimal(18,4), ZdDiscountPrice decimal(18,4), Colorid int, BargainTotal decimal(18,4), VipCardID int, VipDiscount decimal(18,4), IfSupply bit, [Convert] decimal(18,4), JoinCostPrice decimal(18,4), JoinCostTotal decimal(18,4), MarketDiscount decimal(18,4), MarketDiscount1 decimal(18,4), SaleMoney decimal(18,4), PackCode nvarchar(100), PackRate decimal(18,4), PackQty decimal(18,4), ForeignDlyOrder int, Comment nvarchar(500), SiteId int, RowOrder int, SaleMode int, CustValue1 nvarchar(100), CustValue2 nvarchar(100), CustValue3 nvarchar(100), CustValue4 nvarchar(100), CustValue5 nvarchar(100), CustValue6 nvarchar(100), OpID int, PHRows int, UnitRate decimal(18,4), SingleUnit int, Tax_price decimal(18,4), OrdDlyorder int, NtfDlyOrder int, OrdVchcode bigint, NtfVchcode bigint, DUQty decimal(18,4), JcQty decimal(18,4), ptypestate tinyint, CostPriceChange tinyint NOT NULL DEFAULT 0)
CREATE TABLE BuyBillDataDetail (DlyOrder int, Draft int, SizeID int, ColorID int, Qty decimal(18,4), Total decimal(18,4), TaxTotal decimal(18,4), Tax_Total decimal(18,4), BargainTotal decimal(18,4), [Convert] decimal(18,4), DiscountTotal decimal(18,4), CostTotal decimal(18,4), SaleMoney decimal(18,4), JoinCostTotal decimal(18,4), Usedtype nvarchar(100), PHRows int, Vchcode bigint, OrdDlyorder int, NtfDlyOrder int, GoodsNumber nvarchar(100), ProduceDate nvarchar(100), ValidDate nvarchar(100), NumberOrder int, Vchtype int, DUQty decimal(18,4), JcQty decimal(18,4))
CREATE TABLE BuyBillA (BillType int, VchType int, VchCode bigint, Draft int, AtypeId nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), Total decimal(18,4), [Date] nvarchar(100), Period int, UsedType nvarchar(100), Comment nvarchar(500), WLDZGroup int, DlyOrder int, Dtypeid nvarchar(100), InvoiceTag int, InvoiceTotal decimal(18,4), RedOld nvarchar(100), RedWord nvarchar(100), VipCardID int, XtypeID nvarchar(100), PayTypeId int)
GO
CREATE TABLE SaleBill (BillType tinyint, VchType int, Vchcode bigint, Draft int, Redold nvarchar(100), [Date] nvarchar(100), Number nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), BranchId2 nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), KtypeId2 nvarchar(100), IfCheck nvarchar(100), Checke nvarchar(100), Period smallint, RedWord nvarchar(100), Account nvarchar(100), InputNo nvarchar(100), Qty decimal(18,4), Total decimal(18,4), InvoiceTag int, InvoiceTotal decimal(18,4), Dtypeid nvarchar(100), VipCardID int, VipDiscount decimal(18,4), BarterType int, InputNO1 nvarchar(100), InputNO2 nvarchar(100), InputNO3 nvarchar(100), InputNO4 nvarchar(100), InputNO5 nvarchar(100), CheckAndAccept int, IfTally bit, LimitTime nvarchar(100), DlyVchcode bigint, ZdDiscount decimal(18,4), ZdDiscountprice decimal(18,4), Preferential decimal(18,4), AcceptState nvarchar(100), AtypeId nvarchar(100), AtypeTotal decimal(18,4), ExpandId nvarchar(100), BackMoney decimal(18,4), IsExported bit, Flag int, YSYFTotal decimal(18,4), ForeignVchcode bigint, AccountTime datetime, SiteId int, RetailBackFlag bit, CurrUnDoIntegral decimal(18,4), LastUnDoIntegral decimal(18,4), VerifyFlow int, LJYSYFTotal decimal(18,4), ForeVIPBalance decimal(18,4), OrderList nvarchar(500), Summary nvarchar(500), SkipFlag bit, Comment nvarchar(500), Xw_Vsf1 nvarchar(100), Xw_Vsf2 nvarchar(100), Xw_Vsf3 nvarchar(100), Xw_Vsf4 nvarchar(100), Xw_Vsf5 nvarchar(100), BtypeId2 nvarchar(100), BranchId3 nvarchar(100), PHID int, PrintNum int, checkdate datetime, TypeItem tinyint, SourceVchType int, BillSource nvarchar(100), OgnVchCode nvarchar(100), NtfList nvarchar(500), Transit nvarchar(100), [Address] nvarchar(500), LinkMan nvarchar(100), LinkTel nvarchar(100), CreateDate datetime, Ems nvarchar(100), EMSAddTel nvarchar(100))
CREATE TABLE SaleBillData (BillType tinyint, Vchcode bigint, Vchtype int, Draft int, DlyOrder int, RedOld nvarchar(100), RedWord nvarchar(100), AtypeId nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), PtypeId nvarchar(100), Qty decimal(18,4), Discount decimal(18,4), DiscountPrice decimal(18,4), CostPrice decimal(18,4), CostTotal decimal(18,4), Retailprice decimal(18,4), Price decimal(18,4), Total decimal(18,4), TaxPrice decimal(18,4), TaxTotal decimal(18,4), [Date] nvarchar(100), Usedtype nvarchar(100), Period int, Tax_total decimal(18,4), Tax decimal(18,4), DiscountTotal decimal(18,4), CostMode int, Unit int, WLDZGroup int, PDetail int, Dtypeid nvarchar(100), InvoiceTag int, InvoiceTotal decimal(18,4), ZdDiscount decimal(18,4), ZdDiscountPrice decimal(18,4), Colorid int, BargainTotal decimal(18,4), VipCardID int, VipDiscount decimal(18,4), IfSupply bit, [Convert] decimal(18,4), JoinCostPrice decimal(18,4), JoinCostTotal decimal(18,4), MarketDiscount decimal(18,4), MarketDiscount1 decimal(18,4), SaleMoney decimal(18,4), PackCode nvarchar(100), PackRate decimal(18,4), PackQty decimal(18,4), ForeignDlyOrder int, Comment nvarchar(500), SiteId int, RowOrder int, SaleMode int, CustValue1 nvarchar(100), CustValue2 nvarchar(100), CustValue3 nvarchar(100), CustValue4 nvarchar(100), CustValue5 nvarchar(100), CustValue6 nvarchar(100), OpID int, PHRows int, UnitRate decimal(18,4), SingleUnit int, Tax_price decimal(18,4), OrdDlyorder int, NtfDlyOrder int, OrdVchcode bigint, NtfVchcode bigint, DUQty decimal(18,4), JcQty decimal(18,4), ptypestate tinyint, CostPriceChange tinyint NOT NULL DEFAULT 0)
CREATE TABLE SaleBillDataDetail (DlyOrder int, Draft int, SizeID int, ColorID int, Qty decimal(18,4), Total decimal(18,4), TaxTotal decimal(18,4), Tax_Total decimal(18,4), BargainTotal decimal(18,4), [Convert] decimal(18,4), DiscountTotal decimal(18,4), CostTotal decimal(18,4), SaleMoney decimal(18,4), JoinCostTotal decimal(18,4), Usedtype nvarchar(100), PHRows int, Vchcode bigint, OrdDlyorder int, NtfDlyOrder int, GoodsNumber nvarchar(100), ProduceDate nvarchar(100), ValidDate nvarchar(100), NumberOrder int, Vchtype int, DUQty decimal(18,4), JcQty decimal(18,4))
CREATE TABLE SaleBillA (BillType int, VchType int, VchCode bigint, Draft int, AtypeId nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), Total decimal(18,4), [Date] nvarchar(100), Period int, UsedType nvarchar(100), Comment nvarchar(500), WLDZGroup int, DlyOrder int, Dtypeid nvarchar(100), InvoiceTag int, InvoiceTotal decimal(18,4), RedOld nvarchar(100), RedWord nvarchar(100), VipCardID int, XtypeID nvarchar(100), PayTypeId int)
GO
CREATE TABLE StockBill (BillType tinyint, VchType int, Vchcode bigint, Draft int, Redold nvarchar(100), [Date] nvarchar(100), Number nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), BranchId2 nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), KtypeId2 nvarchar(100), IfCheck nvarchar(100), Checke nvarchar(100), Period smallint, RedWord nvarchar(100), Account nvarchar(100), InputNo nvarchar(100), Qty decimal(18,4), Total decimal(18,4), InvoiceTag int, InvoiceTotal decimal(18,4), Dtypeid nvarchar(100), VipCardID int, VipDiscount decimal(18,4), BarterType int, InputNO1 nvarchar(100), InputNO2 nvarchar(100), InputNO3 nvarchar(100), InputNO4 nvarchar(100), InputNO5 nvarchar(100), CheckAndAccept int, IfTally bit, LimitTime nvarchar(100), DlyVchcode bigint, ZdDiscount decimal(18,4), ZdDiscountprice decimal(18,4), Preferential decimal(18,4), AcceptState nvarchar(100), AtypeId nvarchar(100), AtypeTotal decimal(18,4), ExpandId nvarchar(100), BackMoney decimal(18,4), IsExported bit, Flag int, YSYFTotal decimal(18,4), ForeignVchcode bigint, AccountTime datetime, SiteId int, RetailBackFlag bit, CurrUnDoIntegral decimal(18,4), LastUnDoIntegral decimal(18,4), VerifyFlow int, LJYSYFTotal decimal(18,4), ForeVIPBalance decimal(18,4), OrderList nvarchar(500), Summary nvarchar(500), SkipFlag bit, Comment nvarchar(500), Xw_Vsf1 nvarchar(100), Xw_Vsf2 nvarchar(100), Xw_Vsf3 nvarchar(100), Xw_Vsf4 nvarchar(100), Xw_Vsf5 nvarchar(100), BtypeId2 nvarchar(100), BranchId3 nvarchar(100), PHID int, PrintNum int, checkdate datetime, TypeItem tinyint, SourceVchType int, BillSource nvarchar(100), OgnVchCode nvarchar(100), NtfList nvarchar(500), Transit nvarchar(100), [Address] nvarchar(500), LinkMan nvarchar(100), LinkTel nvarchar(100), CreateDate datetime, Ems nvarchar(100), EMSAddTel nvarchar(100))
CREATE TABLE StockBillData (BillType tinyint, Vchcode bigint, Vchtype int, Draft int, DlyOrder int, RedOld nvarchar(100), RedWord nvarchar(100), AtypeId nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), PtypeId nvarchar(100), Qty decimal(18,4), Discount decimal(18,4), DiscountPrice decimal(18,4), CostPrice decimal(18,4), CostTotal decimal(18,4), Retailprice decimal(18,4), Price decimal(18,4), Total decimal(18,4), TaxPrice decimal(18,4), TaxTotal decimal(18,4), [Date] nvarchar(100), Usedtype nvarchar(100), Period int, Tax_total decimal(18,4), Tax decimal(18,4), DiscountTotal decimal(18,4), CostMode int, Unit int, WLDZGroup int, PDetail int, Dtypeid nvarchar(100), InvoiceTag int, InvoiceTotal decimal(18,4), ZdDiscount decimal(18,4), ZdDiscountPrice decimal(18,4), Colorid int, BargainTotal decimal(18,4), VipCardID int, VipDiscount decimal(18,4), IfSupply bit, [Convert] decimal(18,4), JoinCostPrice decimal(18,4), JoinCostTotal decimal(18,4), MarketDiscount decimal(18,4), MarketDiscount1 decimal(18,4), SaleMoney decimal(18,4), PackCode nvarchar(100), PackRate decimal(18,4), PackQty decimal(18,4), ForeignDlyOrder int, Comment nvarchar(500), SiteId int, RowOrder int, SaleMode int, CustValue1 nvarchar(100), CustValue2 nvarchar(100), CustValue3 nvarchar(100), CustValue4 nvarchar(100), CustValue5 nvarchar(100), CustValue6 nvarchar(100), OpID int, PHRows int, UnitRate decimal(18,4), SingleUnit int, Tax_price decimal(18,4), OrdDlyorder int, NtfDlyOrder int, OrdVchcode bigint, NtfVchcode bigint, DUQty decimal(18,4), JcQty decimal(18,4), ptypestate tinyint, CostPriceChange tinyint NOT NULL DEFAULT 0)
CREATE TABLE StockBillDataDetail (DlyOrder int, Draft int, SizeID int, ColorID int, Qty decimal(18,4), Total decimal(18,4), TaxTotal decimal(18,4), Tax_Total decimal(18,4), BargainTotal decimal(18,4), [Convert] decimal(18,4), DiscountTotal decimal(18,4), CostTotal decimal(18,4), SaleMoney decimal(18,4), JoinCostTotal decimal(18,4), Usedtype nvarchar(100), PHRows int, Vchcode bigint, OrdDlyorder int, NtfDlyOrder int, GoodsNumber nvarchar(100), ProduceDate nvarchar(100), ValidDate nvarchar(100), NumberOrder int, Vchtype int, DUQty decimal(18,4), JcQty decimal(18,4))
CREATE TABLE StockBillA (BillType int, VchType int, VchCode bigint, Draft int, AtypeId nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), Total decimal(18,4), [Date] nvarchar(100), Period int, UsedType nvarchar(100), Comment nvarchar(500), WLDZGroup int, DlyOrder int, Dtypeid nvarchar(100), InvoiceTag int, InvoiceTotal decimal(18,4), RedOld nvarchar(100), RedWord nvarchar(100), VipCardID int, XtypeID nvarchar(100), PayTypeId int)
GO
CREATE TABLE SendBill (BillType tinyint, VchType int, Vchcode bigint, Draft int, Redold nvarchar(100), [Date] nvarchar(100), Number nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), BranchId2 nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), KtypeId2 nvarchar(100), IfCheck nvarchar(100), Checke nvarchar(100), Period smallint, RedWord nvarchar(100), Account nvarchar(100), InputNo nvarchar(100), Qty decimal(18,4), Total decimal(18,4), InvoiceTag int, InvoiceTotal decimal(18,4), Dtypeid nvarchar(100), VipCardID int, VipDiscount decimal(18,4), BarterType int, InputNO1 nvarchar(100), InputNO2 nvarchar(100), InputNO3 nvarchar(100), InputNO4 nvarchar(100), InputNO5 nvarchar(100), CheckAndAccept int, IfTally bit, LimitTime nvarchar(100), DlyVchcode bigint, ZdDiscount decimal(18,4), ZdDiscountprice decimal(18,4), Preferential decimal(18,4), AcceptState nvarchar(100), AtypeId nvarchar(100), AtypeTotal decimal(18,4), ExpandId nvarchar(100), BackMoney decimal(18,4), IsExported bit, Flag int, YSYFTotal decimal(18,4), ForeignVchcode bigint, AccountTime datetime, SiteId int, RetailBackFlag bit, CurrUnDoIntegral decimal(18,4), LastUnDoIntegral decimal(18,4), VerifyFlow int, LJYSYFTotal decimal(18,4), ForeVIPBalance decimal(18,4), OrderList nvarchar(500), Summary nvarchar(500), SkipFlag bit, Comment nvarchar(500), Xw_Vsf1 nvarchar(100), Xw_Vsf2 nvarchar(100), Xw_Vsf3 nvarchar(100), Xw_Vsf4 nvarchar(100), Xw_Vsf5 nvarchar(100), BtypeId2 nvarchar(100), BranchId3 nvarchar(100), PHID int, PrintNum int, checkdate datetime, TypeItem tinyint, SourceVchType int, BillSource nvarchar(100), OgnVchCode nvarchar(100), NtfList nvarchar(500), Transit nvarchar(100), [Address] nvarchar(500), LinkMan nvarchar(100), LinkTel nvarchar(100), CreateDate datetime, Ems nvarchar(100), EMSAddTel nvarchar(100))
CREATE TABLE SendBillData (BillType tinyint, Vchcode bigint, Vchtype int, Draft int, DlyOrder int, RedOld nvarchar(100), RedWord nvarchar(100), AtypeId nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), PtypeId nvarchar(100), Qty decimal(18,4), Discount decimal(18,4), DiscountPrice decimal(18,4), CostPrice decimal(18,4), CostTotal decimal(18,4), Retailprice decimal(18,4), Price decimal(18,4), Total decimal(18,4), TaxPrice decimal(18,4), TaxTotal decimal(18,4), [Date] nvarchar(100), Usedtype nvarchar(100), Period int, Tax_total decimal(18,4), Tax decimal(18,4), DiscountTotal decimal(18,4), CostMode int, Unit int, WLDZGroup int, PDetail int, Dtypeid nvarchar(100), InvoiceTag int, InvoiceTotal decimal(18,4), ZdDiscount decimal(18,4), ZdDiscountPrice decimal(18,4), Colorid int, BargainTotal decimal(18,4), VipCardID int, VipDiscount decimal(18,4), IfSupply bit, [Convert] decimal(18,4), JoinCostPrice decimal(18,4), JoinCostTotal decimal(18,4), MarketDiscount decimal(18,4), MarketDiscount1 decimal(18,4), SaleMoney decimal(18,4), PackCode nvarchar(100), PackRate decimal(18,4), PackQty decimal(18,4), ForeignDlyOrder int, Comment nvarchar(500), SiteId int, RowOrder int, SaleMode int, CustValue1 nvarchar(100), CustValue2 nvarchar(100), CustValue3 nvarchar(100), CustValue4 nvarchar(100), CustValue5 nvarchar(100), CustValue6 nvarchar(100), OpID int, PHRows int, UnitRate decimal(18,4), SingleUnit int, Tax_price decimal(18,4), OrdDlyorder int, NtfDlyOrder int, OrdVchcode bigint, NtfVchcode bigint, DUQty decimal(18,4), JcQty decimal(18,4), ptypestate tinyint, CostPriceChange tinyint NOT NULL DEFAULT 0)
CREATE TABLE SendBillDataDetail (DlyOrder int, Draft int, SizeID int, ColorID int, Qty decimal(18,4), Total decimal(18,4), TaxTotal decimal(18,4), Tax_Total decimal(18,4), BargainTotal decimal(18,4), [Convert] decimal(18,4), DiscountTotal decimal(18,4), CostTotal decimal(18,4), SaleMoney decimal(18,4), JoinCostTotal decimal(18,4), Usedtype nvarchar(100), PHRows int, Vchcode bigint, OrdDlyorder int, NtfDlyOrder int, GoodsNumber nvarchar(100), ProduceDate nvarchar(100), ValidDate nvarchar(100), NumberOrder int, Vchtype int, DUQty decimal(18,4), JcQty decimal(18,4))
CREATE TABLE SendBillA (BillType int, VchType int, VchCode bigint, Draft int, AtypeId nvarchar(100), BtypeId nvarchar(100), BranchId nvarchar(100), EtypeId nvarchar(100), KtypeId nvarchar(100), Total decimal(18,4), [Date] nvarchar(100), Period int, UsedType nvarchar(100), Comment nvarchar(500), WLDZGroup int, DlyOrder int, Dtypeid nvarchar(100), InvoiceTag int, InvoiceTotal decimal(18,4), RedOld nvarchar(100), RedWord nvarchar(100), VipCardID int, XtypeID nvarchar(100), PayTypeId int)
GO

-- Saving a bill: the branch's handling modes (OperationInfo, the default per voucher type in
-- OperationBillConfig), page options (VchOperationCon), bill flows (BillFlowConfig, VchType),
-- partner balances (branchbtype), retail accounts (RetailAtype) and the bill number counter.
CREATE TABLE OperationInfo (OpID int NOT NULL, OpName nvarchar(50) NULL, BranchID varchar(50) NULL, OpType int NOT NULL, IsDel int NOT NULL DEFAULT 0, syscode varchar(20) NULL, isdefault int NOT NULL DEFAULT 0)
INSERT INTO OperationInfo (OpID, OpName, BranchID, OpType, syscode) VALUES (1, N'门店发货', '00001', 1, 'BH')
INSERT INTO OperationInfo (OpID, OpName, BranchID, OpType, syscode) VALUES (2, N'采购收货', '00001', 2, 'BH')
INSERT INTO OperationInfo (OpID, OpName, BranchID, OpType, syscode) VALUES (3, N'退货', '00001', 3, '')
INSERT INTO OperationInfo (OpID, OpName, BranchID, OpType, syscode) VALUES (4, N'其他出库', '00001', 4, '')
INSERT INTO OperationInfo (OpID, OpName, BranchID, OpType, syscode) VALUES (5, N'其他入库', '00001', 5, '')
INSERT INTO OperationInfo (OpID, OpName, BranchID, OpType, syscode) VALUES (6, N'门店收货', '00002', 2, 'BH')
CREATE TABLE OperationBillConfig (vchtype int NOT NULL, branchid varchar(50) NOT NULL, optype int NOT NULL, opid int NOT NULL)
INSERT INTO OperationBillConfig (vchtype, branchid, optype, opid) VALUES (34, '00001', 2, 2)
INSERT INTO OperationBillConfig (vchtype, branchid, optype, opid) VALUES (11, '00001', 1, 1)
CREATE TABLE VchOperationCon ([type] int NOT NULL, SubNo int NOT NULL, [Stats] int NOT NULL DEFAULT 0, BranchId varchar(50) NOT NULL)
CREATE TABLE VchType (Vchtype int NOT NULL, name nvarchar(50) NULL)
INSERT INTO VchType (Vchtype, name) VALUES (7, N'采购订单')
INSERT INTO VchType (Vchtype, name) VALUES (34, N'进货单')
CREATE TABLE BillFlowConfig (Branchid varchar(50) NOT NULL, Vchtype int NOT NULL, EnVchtype int NOT NULL, IfInclude int NOT NULL DEFAULT 0, IfMust int NOT NULL DEFAULT 0)
INSERT INTO BillFlowConfig (Branchid, Vchtype, EnVchtype, IfInclude, IfMust) VALUES ('00001', 34, 7, 1, 0)
CREATE TABLE branchbtype (branchid varchar(50) NOT NULL, btypeid varchar(50) NOT NULL, artotal decimal(18,4) NULL, artotal00 decimal(18,4) NULL, aptotal decimal(18,4) NULL, aptotal00 decimal(18,4) NULL)
INSERT INTO branchbtype (branchid, btypeid, artotal, artotal00, aptotal, aptotal00) VALUES ('00001', '00001', 0, 0, 500, 0)
CREATE TABLE RetailAtype (TypeId varchar(50) NOT NULL, vchtype int NOT NULL, acash varchar(50) NULL, ACard varchar(50) NULL, ATicket varchar(50) NULL, wxatypeid varchar(50) NULL, zfbatypeid varchar(50) NULL, explain nvarchar(50) NULL, taxrate decimal(18,4) NULL, repid int NULL)
INSERT INTO RetailAtype (TypeId, vchtype, acash, ACard, ATicket, wxatypeid, zfbatypeid) VALUES ('00001', 11, '000010000300001', '000010000400001', '', '', '')
CREATE TABLE VchNumberSeq (VchType int NOT NULL, [Date] varchar(20) NOT NULL, LastNo int NOT NULL)
GO

-- Orders (DlyNdxOrder, BakDlyOrder lines, BakDlyOrderDetail sizes): two audited purchase orders and
-- one not yet audited, a sales order and a transfer request.
CREATE TABLE DlyNdxOrder (
  VchCode bigint NOT NULL PRIMARY KEY, vchtype int NOT NULL, [date] varchar(20) NOT NULL, IfAudit int NOT NULL DEFAULT 0, OrderTime datetime NULL,
  Number nvarchar(50) NULL, branchid varchar(50) NULL, branchid2 varchar(50) NULL, branchid3 varchar(50) NULL, etypeid varchar(50) NULL,
  Dtypeid varchar(50) NULL, BtypeId varchar(50) NULL, KtypeId varchar(50) NULL, KtypeId2 varchar(50) NULL, todate varchar(20) NULL,
  Transit nvarchar(50) NULL, Address nvarchar(200) NULL, LinkMan nvarchar(50) NULL, LinkTel varchar(50) NULL, Summary nvarchar(200) NULL,
  Comment nvarchar(200) NULL, InputNo varchar(50) NULL, Qty decimal(18,4) NOT NULL DEFAULT 0)
INSERT INTO DlyNdxOrder (VchCode, vchtype, [date], IfAudit, OrderTime, Number, branchid, etypeid, Dtypeid, BtypeId, KtypeId, todate, Address, LinkMan, LinkTel, Summary, Comment, InputNo, Qty)
  VALUES (1001, 7, '2026-12-01', 1, '2026-12-01 09:00:00', 'CG-001', '00001', '00001', '00002', '00001', '00001', '2026-12-10', N'北路1号', N'陈', '13600000001', N'春装', N'', '00001', 5)
INSERT INTO DlyNdxOrder (VchCode, vchtype, [date], IfAudit, OrderTime, Number, branchid, etypeid, Dtypeid, BtypeId, KtypeId, todate, Summary, InputNo, Qty)
  VALUES (1002, 7, '2026-12-02', 1, '2026-12-02 09:00:00', 'CG-002', '00001', '00001', '00002', '00001', '00001', '2026-12-10', N'', '00001', 2)
INSERT INTO DlyNdxOrder (VchCode, vchtype, [date], IfAudit, OrderTime, Number, branchid, etypeid, BtypeId, KtypeId, InputNo, Qty)
  VALUES (1003, 7, '2026-12-02', 0, '2026-12-02 10:00:00', 'CG-003', '00001', '00001', '00001', '00001', '00001', 1)
INSERT INTO DlyNdxOrder (VchCode, vchtype, [date], IfAudit, OrderTime, Number, branchid, etypeid, Dtypeid, BtypeId, KtypeId, InputNo, Qty)
  VALUES (2001, 8, '2026-12-03', 1, '2026-12-03 09:00:00', 'XS-001', '00001', '00001', '00001', '00002', '00001', '00001', 3)
INSERT INTO DlyNdxOrder (VchCode, vchtype, [date], IfAudit, OrderTime, Number, branchid, branchid2, etypeid, BtypeId, KtypeId, KtypeId2, InputNo, Qty)
  VALUES (3001, 211, '2026-12-04', 1, '2026-12-04 09:00:00', 'SQ-001', '00002', '00001', '00002', '00002', '00001', '00003', '00002', 2)
CREATE TABLE BakDlyOrder (VchCode bigint NOT NULL, DlyOrder int NOT NULL, ptypeid varchar(50) NOT NULL, colorid int NOT NULL, qty decimal(18,4) NOT NULL DEFAULT 0,
  Price decimal(18,4) NOT NULL DEFAULT 0, Discount decimal(18,4) NOT NULL DEFAULT 1, DiscountPrice decimal(18,4) NOT NULL DEFAULT 0, total decimal(18,4) NOT NULL DEFAULT 0, OpID int NULL)
INSERT INTO BakDlyOrder (VchCode, DlyOrder, ptypeid, colorid, qty, Price, Discount, DiscountPrice, total) VALUES (1001, 1, '0000100001', 1, 3, 80, 1, 80, 240)
INSERT INTO BakDlyOrder (VchCode, DlyOrder, ptypeid, colorid, qty, Price, Discount, DiscountPrice, total) VALUES (1001, 2, '0000100002', 2, 2, 120, 1, 120, 240)
INSERT INTO BakDlyOrder (VchCode, DlyOrder, ptypeid, colorid, qty, Price, Discount, DiscountPrice, total) VALUES (1002, 1, '0000100001', 2, 2, 80, 1, 80, 160)
INSERT INTO BakDlyOrder (VchCode, DlyOrder, ptypeid, colorid, qty, Price, Discount, DiscountPrice, total) VALUES (1003, 1, '0000100001', 1, 1, 80, 1, 80, 80)
INSERT INTO BakDlyOrder (VchCode, DlyOrder, ptypeid, colorid, qty, Price, Discount, DiscountPrice, total) VALUES (2001, 1, '0000100001', 1, 3, 199, 1, 199, 597)
INSERT INTO BakDlyOrder (VchCode, DlyOrder, ptypeid, colorid, qty, Price, Discount, DiscountPrice, total, OpID) VALUES (3001, 1, '0000100001', 1, 2, 80, 1, 80, 160, 1)
CREATE TABLE BakDlyOrderDetail (VchCode bigint NOT NULL, DlyOrder int NOT NULL, sizeid int NOT NULL, qty decimal(18,4) NOT NULL DEFAULT 0)
INSERT INTO BakDlyOrderDetail (VchCode, DlyOrder, sizeid, qty) VALUES (1001, 1, 1, 2)
INSERT INTO BakDlyOrderDetail (VchCode, DlyOrder, sizeid, qty) VALUES (1001, 1, 2, 1)
INSERT INTO BakDlyOrderDetail (VchCode, DlyOrder, sizeid, qty) VALUES (1001, 2, 3, 2)
INSERT INTO BakDlyOrderDetail (VchCode, DlyOrder, sizeid, qty) VALUES (1002, 1, 1, 2)
INSERT INTO BakDlyOrderDetail (VchCode, DlyOrder, sizeid, qty) VALUES (1003, 1, 1, 1)
INSERT INTO BakDlyOrderDetail (VchCode, DlyOrder, sizeid, qty) VALUES (2001, 1, 1, 3)
INSERT INTO BakDlyOrderDetail (VchCode, DlyOrder, sizeid, qty) VALUES (3001, 1, 1, 2)
CREATE TABLE AuditingBill (VchCode bigint NOT NULL, IfAudit int NOT NULL DEFAULT 0)
INSERT INTO AuditingBill (VchCode, IfAudit) VALUES (5002, 0)
GO

-- Drafts waiting to be posted: a purchase return (6), a sales return (45), a same-price transfer
-- (226), an other-in bill (252), and a purchase return held back in auditing.
INSERT INTO BuyBill (BillType, VchType, Vchcode, Draft, [Date], Number, BtypeId, BranchId, EtypeId, KtypeId, InputNo, Qty, Total, Summary, Comment, AccountTime, CreateDate)
  VALUES (0, 6, 5001, 1, '2026-12-05', 'TH-001', '00001', '00001', '00001', '00001', '00001', 1, 80, N'退次品', N'', '2026-12-05', '2026-12-05 10:00:00')
INSERT INTO BuyBillData (BillType, Vchcode, Vchtype, Draft, DlyOrder, BtypeId, BranchId, EtypeId, KtypeId, PtypeId, Qty, Discount, DiscountPrice, Price, Total, Colorid, [Date], Usedtype, PHRows)
  VALUES (0, 5001, 6, 1, 1, '00001', '00001', '00001', '00001', '0000100001', 1, 1, 80, 80, 80, 1, '2026-12-05', '1', 1)
INSERT INTO BuyBillDataDetail (Vchcode, Draft, Vchtype, DlyOrder, SizeID, ColorID, Qty, Total, Usedtype, PHRows) VALUES (5001, 1, 6, 1, 1, 1, 1, 80, '1', 1)
INSERT INTO BuyBill (BillType, VchType, Vchcode, Draft, [Date], Number, BtypeId, BranchId, EtypeId, KtypeId, InputNo, Qty, Total, AccountTime, CreateDate)
  VALUES (0, 6, 5002, 1, '2026-12-05', 'TH-002', '00001', '00001', '00001', '00001', '00001', 1, 80, '2026-12-05', '2026-12-05 11:00:00')
INSERT INTO SaleBill (BillType, VchType, Vchcode, Draft, [Date], Number, BtypeId, BranchId, EtypeId, KtypeId, InputNo, Qty, Total, AccountTime, CreateDate)
  VALUES (0, 45, 6001, 1, '2026-12-06', 'XT-001', '00002', '00001', '00001', '00001', '00001', 1, 299.5, '2026-12-06', '2026-12-06 10:00:00')
INSERT INTO SaleBillData (BillType, Vchcode, Vchtype, Draft, DlyOrder, BtypeId, BranchId, EtypeId, KtypeId, PtypeId, Qty, Discount, DiscountPrice, Price, Total, Colorid, [Date], Usedtype, PHRows)
  VALUES (0, 6001, 45, 1, 1, '00002', '00001', '00001', '00001', '0000100002', 1, 1, 299.5, 299.5, 299.5, 2, '2026-12-06', '1', 1)
INSERT INTO SaleBillDataDetail (Vchcode, Draft, Vchtype, DlyOrder, SizeID, ColorID, Qty, Total, Usedtype, PHRows) VALUES (6001, 1, 45, 1, 3, 2, 1, 299.5, '1', 1)
INSERT INTO SendBill (BillType, VchType, Vchcode, Draft, [Date], Number, BranchId, BranchId2, EtypeId, KtypeId, KtypeId2, InputNo, Qty, Total, AccountTime, CreateDate)
  VALUES (0, 226, 7001, 1, '2026-12-07', 'DB-001', '00001', '00002', '00001', '00001', '00003', '00001', 1, 80, '2026-12-07', '2026-12-07 10:00:00')
INSERT INTO SendBillData (BillType, Vchcode, Vchtype, Draft, DlyOrder, BranchId, EtypeId, KtypeId, PtypeId, Qty, Discount, DiscountPrice, Price, Total, Colorid, [Date], Usedtype, PHRows)
  VALUES (0, 7001, 226, 1, 1, '00001', '00001', '00001', '0000100001', 1, 1, 80, 80, 80, 1, '2026-12-07', '1', 1)
INSERT INTO SendBillDataDetail (Vchcode, Draft, Vchtype, DlyOrder, SizeID, ColorID, Qty, Total, Usedtype, PHRows) VALUES (7001, 1, 226, 1, 1, 1, 1, 80, '1', 1)
INSERT INTO StockBill (BillType, VchType, Vchcode, Draft, [Date], Number, BtypeId, BranchId, EtypeId, KtypeId, InputNo, Qty, Total, AccountTime, CreateDate)
  VALUES (0, 252, 8001, 1, '2026-12-08', 'QR-001', '00001', '00001', '00001', '00002', '00001', 2, 0, '2026-12-08 10:00:00', '2026-12-08 10:00:00')
INSERT INTO StockBillData (BillType, Vchcode, Vchtype, Draft, DlyOrder, BranchId, EtypeId, KtypeId, PtypeId, Qty, Discount, DiscountPrice, Price, Total, Colorid, [Date], Usedtype, PHRows)
  VALUES (0, 8001, 252, 1, 1, '00001', '00001', '00002', '0000100002', 2, 1, 0, 0, 0, 2, '2026-12-08', '1', 1)
INSERT INTO StockBillDataDetail (Vchcode, Draft, Vchtype, DlyOrder, SizeID, ColorID, Qty, Total, Usedtype, PHRows) VALUES (8001, 1, 252, 1, 3, 2, 2, 0, '1', 1)
GO

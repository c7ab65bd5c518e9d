/*
 * Turns a loosely typed bill Hashtable into three DataTables: one header row for the bill, one row
 * per product colour, and one row per colour-and-size quantity. The constructor stores the
 * caller's identity and configuration, and Init then fills the header first and the lines second,
 * because the header step may write a generated summary back into the bill. Colour rows and size
 * rows are linked by a shared PHRows sequence number assigned while walking the bill's nested
 * details, colour and size lists. The same vchcode goes into every table, and it is also written
 * back into the bill, which the _Bll property then exposes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using EvdaTra.Common;
using EvdaTra.DB;

namespace EvdaTra.Vch
{
    /// <summary>
    /// Exposes the bill and its three derived tables through the overriding properties, so the bill
    /// must be built by the constructor before any property is read.
    /// </summary>
    public class NtfBillData : IBillDataTool
    {
        /// <summary>
        /// The input bill, kept only after Init has built all tables and written the resolved
        /// vchcode into it.
        /// </summary>
        protected Hashtable _bill;
        /// <summary>
        /// Holds the single header row built from bill-level keys.
        /// </summary>
        protected DataTable _tvpDlyNdxNtf;
        /// <summary>
        /// Holds one row per product colour; each row's PHRows value ties it to its size rows in
        /// _tvpDlyNtfDetail.
        /// </summary>
        protected DataTable _tvpDlyNtf;
        /// <summary>
        /// Holds one row per non-zero size quantity, keyed to its colour row by PHRows and ColorID.
        /// </summary>
        protected DataTable _tvpDlyNtfDetail;

        /// <summary>
        /// Kept as the raw string from the bill; Get_NtfDetail parses it with int.Parse, so it must
        /// hold an integer.
        /// </summary>
        protected string _VchType;

        /// <summary>
        /// Shared by the summary lookup, the operation default lookup and the per-product ptype
        /// query.
        /// </summary>
        protected IDBHelper _DBHelper;

        /// <summary>
        /// Returns null until Init has finished, since _bill is assigned as Init's last step.
        /// </summary>
        public override System.Collections.Hashtable _Bll
        {
            get { return this._bill; }
        }

        /// <summary>
        /// Holds exactly one row after construction.
        /// </summary>
        public override System.Data.DataTable tvpDlyNdxNtf
        {
            get { return this._tvpDlyNdxNtf; }
        }

        public override System.Data.DataTable tvpDlyNtf
        {
            get { return this._tvpDlyNtf; }
        }

        public override System.Data.DataTable tvpDlyNtfDetail
        {
            get { return this._tvpDlyNtfDetail; }
        }

        /// <summary>
        /// UserID, IsJmOperator, ShopName and ConfigNum are set before Init because the fill
        /// methods read them: UserID as the InputNo default, the others for the summary text and
        /// the rounding precisions.
        /// </summary>
        public NtfBillData(Hashtable Bill,

            string in_strUserID,
            bool in_bJmOperator,
            String in_strShopName,

            IDBHelper dbhelper,
            Config in_config)
        {
            this.UserID = in_strUserID;
            this.IsJmOperator = in_bJmOperator;
            this.ShopName = in_strShopName;
            this.ConfigNum = in_config;

            // Init throws on a null bill, so a failed construction leaves no usable object.
            Init(Bill, dbhelper);
        }

        /// <summary>
        /// Decides whether the bill is new or edited, picks the code for it and fills the tables in
        /// a fixed order.
        /// </summary>
        private void Init(Hashtable Bill, IDBHelper dbhelper)
        {
            // The message text says the bill data is empty.
            if (Bill == null)
                throw new Exception("单据数据为空！");

            this._DBHelper = dbhelper;
            // Read before any table is filled, because both fill methods copy this value into
            // every row.
            this._VchType = NETExtendFun.GetValue<string>(Bill, "vchtype");
            VchServiceUtils_OperateBill.VchOpenType myOpState = VchServiceUtils_OperateBill.VchOpenType.New;

            // A missing vchcode key or a vchcode of 0 means a new bill; any other value is an edit.
            if (!Bill.ContainsKey("vchcode") || NETExtendFun.GetValue<ulong>(Bill, "vchcode") == 0)
                myOpState = VchServiceUtils_OperateBill.VchOpenType.New;
            else
                myOpState = VchServiceUtils_OperateBill.VchOpenType.Edit;
            // New bills are keyed by their sessionid and edited bills by their own vchcode. For
            // example, a bill with vchcode 0 and sessionid 5512 gets 5512, while a bill with
            // vchcode 880 gets 880.
            ulong vchcode = myOpState == VchServiceUtils_OperateBill.VchOpenType.New ?
                NETExtendFun.GetValue<ulong>(Bill, "sessionid", 0) : NETExtendFun.GetValue<ulong>(Bill, "vchcode", 0);

            // Header first: it may store a generated summary in Bill, and opState is passed on but
            // neither fill method reads it.
            Get_DlyNdxNtf(vchcode, myOpState, Bill);
            Get_NtfDetail(vchcode, Bill, myOpState);

            // Overwrites vchcode with the chosen code, so for a new bill the sessionid value
            // replaces the missing or zero vchcode.
            Bill["vchcode"] = vchcode;
            this._bill = Bill;
        }

        /// <summary>
        /// 锁定表头表结构
        /// </summary>
        protected DataTable Create_tvpDlyNdxNtf()
        {
            // Column names here must match the indexer strings in Get_DlyNdxNtf, since a DataRow
            // assignment to an absent column throws.
            DataTable myTable = new DataTable();

            myTable.Columns.Add(new DataColumn("BillType", typeof(int)));       //单据类型:0进销存普通单据,1=时装单据
            myTable.Columns.Add(new DataColumn("Vchcode", typeof(string)));
            myTable.Columns.Add(new DataColumn("Date", typeof(string)));
            myTable.Columns.Add(new DataColumn("Number", typeof(string)));
            myTable.Columns.Add(new DataColumn("VchType", typeof(int)));
            myTable.Columns.Add(new DataColumn("BtypeId", typeof(string)));
            myTable.Columns.Add(new DataColumn("BranchId", typeof(string)));
            myTable.Columns.Add(new DataColumn("BranchId2", typeof(string)));
            myTable.Columns.Add(new DataColumn("EtypeId", typeof(string)));
            myTable.Columns.Add(new DataColumn("KtypeId", typeof(string)));
            myTable.Columns.Add(new DataColumn("KtypeId2", typeof(string)));
            myTable.Columns.Add(new DataColumn("Dtypeid", typeof(string)));
            myTable.Columns.Add(new DataColumn("IfCheck", typeof(string)));
            myTable.Columns.Add(new DataColumn("Checke", typeof(string)));
            myTable.Columns.Add(new DataColumn("Period", typeof(short)));
            myTable.Columns.Add(new DataColumn("Account", typeof(string)));
            myTable.Columns.Add(new DataColumn("InputNo", typeof(string)));
            myTable.Columns.Add(new DataColumn("ToDate", typeof(string)));//要货日期
            myTable.Columns.Add(new DataColumn("IsOver", typeof(string)));
            myTable.Columns.Add(new DataColumn("TransferNumber", typeof(int)));
            myTable.Columns.Add(new DataColumn("UserOver", typeof(int)));

            myTable.Columns.Add(new DataColumn("VipCardID", typeof(int)));
            myTable.Columns.Add(new DataColumn("VipDiscount", typeof(string)));
            myTable.Columns.Add(new DataColumn("CardNo", typeof(string)));
            myTable.Columns.Add(new DataColumn("ForeignVchcode", typeof(string)));
            myTable.Columns.Add(new DataColumn("SiteId", typeof(int)));
            myTable.Columns.Add(new DataColumn("Summary", typeof(string)));
            myTable.Columns.Add(new DataColumn("Comment", typeof(string)));
            myTable.Columns.Add(new DataColumn("IfAudit", typeof(int)));

            myTable.Columns.Add(new DataColumn("Xw_Vsf1", typeof(string)));
            myTable.Columns.Add(new DataColumn("Xw_Vsf2", typeof(string)));
            myTable.Columns.Add(new DataColumn("Xw_Vsf3", typeof(string)));
            myTable.Columns.Add(new DataColumn("Xw_Vsf4", typeof(string)));
            myTable.Columns.Add(new DataColumn("Xw_Vsf5", typeof(string)));
            myTable.Columns.Add(new DataColumn("PHID", typeof(int)));                //0为自动判断正反算
            myTable.Columns.Add(new DataColumn("Subscription", typeof(string)));
            myTable.Columns.Add(new DataColumn("BranchId3", typeof(string)));

            myTable.Columns.Add(new DataColumn("PosUpLoad", typeof(bool)));
            myTable.Columns.Add(new DataColumn("Qty", typeof(string)));

            myTable.Columns.Add(new DataColumn("ToQty", typeof(string))); //发货为待入库
            myTable.Columns.Add(new DataColumn("BackQty", typeof(string)));
            myTable.Columns.Add(new DataColumn("TypeItem", typeof(short))); //厂家条码标识
            myTable.Columns.Add(new DataColumn("SourceVchType", typeof(int))); //单据来源
            myTable.Columns.Add(new DataColumn("BillSource", typeof(string))); //单据来源标识
            myTable.Columns.Add(new DataColumn("OgnVchCode", typeof(string)));
            myTable.Columns.Add(new DataColumn("Transit", typeof(string)));
            myTable.Columns.Add(new DataColumn("Address", typeof(string))); //送货地址
            myTable.Columns.Add(new DataColumn("LinkMan", typeof(string))); //联系人
            myTable.Columns.Add(new DataColumn("LinkTel", typeof(string))); //联系电话
            // Declared as DateTime but filled with a short time string; the DataRow converts it
            // when the value is assigned.
            myTable.Columns.Add(new DataColumn("CreateDate", typeof(DateTime))); //创建时间
            return myTable;

        }

        /// <summary>
        /// 锁定明细表结构
        /// </summary>
        protected DataTable Create_tvpDlyNtf()
        {
            // Column names here are the ones Get_NtfDetail assigns per colour, including the
            // custvalue1 to custvalue6 slots.
            DataTable myTable = new DataTable();
            myTable.Columns.Add(new DataColumn("BillType", typeof(int)));       //单据类型:0进销存普通单据,1=时装单据
            myTable.Columns.Add(new DataColumn("DlyOrder", typeof(int)));
            myTable.Columns.Add(new DataColumn("Vchcode", typeof(string)));
            myTable.Columns.Add(new DataColumn("Vchtype", typeof(int)));
            myTable.Columns.Add(new DataColumn("BranchId", typeof(string)));
            myTable.Columns.Add(new DataColumn("AtypeId", typeof(string)));
            myTable.Columns.Add(new DataColumn("BtypeId", typeof(string)));
            myTable.Columns.Add(new DataColumn("EtypeId", typeof(string)));
            myTable.Columns.Add(new DataColumn("KtypeId", typeof(string)));
            myTable.Columns.Add(new DataColumn("Dtypeid", typeof(string)));
            myTable.Columns.Add(new DataColumn("PtypeId", typeof(string)));
            myTable.Columns.Add(new DataColumn("Qty", typeof(string)));
            myTable.Columns.Add(new DataColumn("Discount", typeof(string)));
            myTable.Columns.Add(new DataColumn("DiscountPrice", typeof(string)));
            myTable.Columns.Add(new DataColumn("VipCardID", typeof(int)));
            myTable.Columns.Add(new DataColumn("VipDiscount", typeof(string)));
            myTable.Columns.Add(new DataColumn("CostPrice", typeof(string)));
            myTable.Columns.Add(new DataColumn("CostTotal", typeof(string)));
            myTable.Columns.Add(new DataColumn("Retailprice", typeof(string)));
            myTable.Columns.Add(new DataColumn("Price", typeof(string)));
            myTable.Columns.Add(new DataColumn("Total", typeof(string)));
            myTable.Columns.Add(new DataColumn("Date", typeof(string)));
            myTable.Columns.Add(new DataColumn("Period", typeof(int)));
            myTable.Columns.Add(new DataColumn("Tax", typeof(string)));
            myTable.Columns.Add(new DataColumn("TaxPrice", typeof(string)));
            myTable.Columns.Add(new DataColumn("TaxTotal", typeof(string)));
            myTable.Columns.Add(new DataColumn("Tax_total", typeof(string)));
            myTable.Columns.Add(new DataColumn("DiscountTotal", typeof(string)));
            myTable.Columns.Add(new DataColumn("CostMode", typeof(int)));
            myTable.Columns.Add(new DataColumn("Unit", typeof(int)));
            myTable.Columns.Add(new DataColumn("ToQty", typeof(string)));
            myTable.Columns.Add(new DataColumn("IsOver", typeof(int)));
            myTable.Columns.Add(new DataColumn("Colorid", typeof(int)));
            myTable.Columns.Add(new DataColumn("IfSupply", typeof(bool)));
            myTable.Columns.Add(new DataColumn("Convert", typeof(string)));
            myTable.Columns.Add(new DataColumn("BargainTotal", typeof(string)));
            myTable.Columns.Add(new DataColumn("SaleTrait", typeof(string)));
            myTable.Columns.Add(new DataColumn("PackCode", typeof(string)));
            myTable.Columns.Add(new DataColumn("PackRate", typeof(string)));
            myTable.Columns.Add(new DataColumn("PackQty", typeof(string)));
            myTable.Columns.Add(new DataColumn("Comment", typeof(string)));
            myTable.Columns.Add(new DataColumn("RowOrderNew", typeof(int)));
            myTable.Columns.Add(new DataColumn("RowOrder", typeof(int)));
            myTable.Columns.Add(new DataColumn("CustValue1", typeof(string)));
            myTable.Columns.Add(new DataColumn("CustValue2", typeof(string)));
            myTable.Columns.Add(new DataColumn("CustValue3", typeof(string)));
            myTable.Columns.Add(new DataColumn("CustValue4", typeof(string)));
            myTable.Columns.Add(new DataColumn("CustValue5", typeof(string)));
            myTable.Columns.Add(new DataColumn("CustValue6", typeof(string)));
            myTable.Columns.Add(new DataColumn("OpID", typeof(int)));
            myTable.Columns.Add(new DataColumn("UnitRate", typeof(string)));
            myTable.Columns.Add(new DataColumn("SingleUnit", typeof(int)));
            // A per-bill sequence number shared with the size rows that belong to this colour row.
            myTable.Columns.Add(new DataColumn("PHRows", typeof(int)));
            myTable.Columns.Add(new DataColumn("BackQty", typeof(string)));
            myTable.Columns.Add(new DataColumn("Tax_Price", typeof(string)));
            myTable.Columns.Add(new DataColumn("OrdDlyorder", typeof(int)));
            myTable.Columns.Add(new DataColumn("OrdVchcode", typeof(string)));
            myTable.Columns.Add(new DataColumn("DUQty", typeof(string))); //最大录入数量
            return myTable;
        }

        /// <summary>
        /// 锁定表体表结构
        /// </summary>
        protected DataTable Create_tvpDlyNtfDetail()
        {
            // The size-level table; each row carries the PHRows, VchCode and ColorID of the colour
            // row it belongs to.
            DataTable myTable = new DataTable();
            myTable.Columns.Add(new DataColumn("DlyOrder", typeof(int)));
            myTable.Columns.Add(new DataColumn("VchCode", typeof(string)));
            myTable.Columns.Add(new DataColumn("SizeID", typeof(int)));
            myTable.Columns.Add(new DataColumn("ColorID", typeof(int)));
            myTable.Columns.Add(new DataColumn("Qty", typeof(string)));
            myTable.Columns.Add(new DataColumn("ToQty", typeof(string)));
            myTable.Columns.Add(new DataColumn("CostTotal", typeof(string)));
            myTable.Columns.Add(new DataColumn("DiscountTotal", typeof(string)));
            myTable.Columns.Add(new DataColumn("Convert", typeof(string)));
            myTable.Columns.Add(new DataColumn("BargainTotal", typeof(string)));
            myTable.Columns.Add(new DataColumn("Tax_Total", typeof(string)));
            myTable.Columns.Add(new DataColumn("TaxTotal", typeof(string)));
            myTable.Columns.Add(new DataColumn("Total", typeof(string)));
            // Matches the PHRows of the parent colour row in _tvpDlyNtf.
            myTable.Columns.Add(new DataColumn("PHRows", typeof(int)));
            myTable.Columns.Add(new DataColumn("BackQty", typeof(string)));
            myTable.Columns.Add(new DataColumn("OrdDlyorder", typeof(int)));
            myTable.Columns.Add(new DataColumn("DUQty", typeof(string))); //最大可录入
            return myTable;

        }

        /// <summary>
        /// Builds the single header row, mostly copying bill keys with empty or zero defaults and
        /// filling the remaining columns with constants.
        /// </summary>
        protected virtual void Get_DlyNdxNtf(ulong vchcode, VchServiceUtils_OperateBill.VchOpenType opState, Hashtable Bill)
        {
            // Only an empty summary is replaced, and only when system setting 33 equals 1; a
            // summary the user typed is never overwritten.
            if (NETExtendFun.GetValue<string>(Bill, "summary") == "" && AppUtils.CheckSysCon(33, 0, this._DBHelper) == 1)
                Bill["summary"] = VchServiceUtils.GetComment(Bill, IsJmOperator, ShopName, this._DBHelper, ConfigNum);

            // Lazily created so a subclass may supply its own table before this runs.
            if (_tvpDlyNdxNtf == null)
                _tvpDlyNdxNtf = Create_tvpDlyNdxNtf();

            DataRow NewTableHeader = _tvpDlyNdxNtf.NewRow();
            NewTableHeader["BillType"] = 0;
            NewTableHeader["Vchcode"] = vchcode;
            // Uses the bill date only when present and accepted by CheckIsDate, otherwise today's
            // date, both passed through DateToStr.
            NewTableHeader["Date"] = Bill.ContainsKey("date") && VchServiceUtils_BillCheck.CheckIsDate(Bill["date"]) ?
                AppUtils.DateToStr(NETExtendFun.GetValue<string>(Bill, "date")) : AppUtils.DateToStr(DateTime.Today);
            NewTableHeader["Number"] = NETExtendFun.GetValue<string>(Bill, "number", "");
            NewTableHeader["VchType"] = this._VchType;
            NewTableHeader["BtypeId"] = NETExtendFun.GetValue<string>(Bill, "btypeid", "");
            NewTableHeader["BranchId"] = NETExtendFun.GetValue<string>(Bill, "bctypeid", "");
            NewTableHeader["BranchId2"] = NETExtendFun.GetValue<string>(Bill, "bctypeid2", "");
            NewTableHeader["EtypeId"] = NETExtendFun.GetValue<string>(Bill, "etypeid", "");
            NewTableHeader["KtypeId"] = NETExtendFun.GetValue<string>(Bill, "ktypeid", "");
            NewTableHeader["KtypeId2"] = NETExtendFun.GetValue<string>(Bill, "ktypeid2", "");
            NewTableHeader["Dtypeid"] = NETExtendFun.GetValue<string>(Bill, "dtypeid", "");
            // Written as an int into a string-typed column; DataTable stores its string form.
            NewTableHeader["IfCheck"] = NETExtendFun.GetValue<int>(Bill, "ifcheck", 0);
            NewTableHeader["Checke"] = NETExtendFun.GetValue<string>(Bill, "checke", "");
            // Period, IsOver, TransferNumber, UserOver, ToQty and BackQty start at zero regardless
            // of the bill.
            NewTableHeader["Period"] = 0;
            NewTableHeader["Account"] = NETExtendFun.GetValue<string>(Bill, "account", "");
            // Falls back to the constructing user's ID when the bill has no inputno key.
            NewTableHeader["InputNo"] = NETExtendFun.GetValue<string>(Bill, "inputno", UserID);
            // Unlike Date, an absent or invalid todate becomes an empty string rather than today.
            NewTableHeader["ToDate"] = Bill.ContainsKey("todate") && VchServiceUtils_BillCheck.CheckIsDate(Bill["todate"]) ?
                AppUtils.DateToStr(NETExtendFun.GetValue<string>(Bill, "todate")) : "";
            NewTableHeader["IsOver"] = 0;
            NewTableHeader["TransferNumber"] = 0;
            NewTableHeader["UserOver"] = 0;
            NewTableHeader["VipCardID"] = NETExtendFun.GetValue<int>(Bill, "vipcardid", 0);
            NewTableHeader["VipDiscount"] = NETExtendFun.GetValue<int>(Bill, "vipdiscount", 0);
            NewTableHeader["CardNo"] = "";
            NewTableHeader["ForeignVchcode"] = 0;
            NewTableHeader["SiteId"] = NETExtendFun.GetValue<int>(Bill, "siteid", 0);
            NewTableHeader["Summary"] = NETExtendFun.GetValue<string>(Bill, "summary", "");
            NewTableHeader["Comment"] = NETExtendFun.GetValue<string>(Bill, "comment", "");
            // IfAudit is written as the constant 2 for every bill, whatever the bill holds.
            NewTableHeader["IfAudit"] = 2;
            // Xw_Vsf1 carries the bill's second employee id (etypeid2), and the other four slots
            // stay empty.
            NewTableHeader["Xw_Vsf1"] = NETExtendFun.GetValue<string>(Bill, "etypeid2", "");
            NewTableHeader["Xw_Vsf2"] = "";
            NewTableHeader["Xw_Vsf3"] = "";
            NewTableHeader["Xw_Vsf4"] = "";
            NewTableHeader["Xw_Vsf5"] = "";
            NewTableHeader["PHID"] = NETExtendFun.GetValue<int>(Bill, "phid", 0);
            NewTableHeader["Subscription"] = NETExtendFun.GetValue<decimal>(Bill, "subscription", 0);
            NewTableHeader["BranchId3"] = NETExtendFun.GetValue<string>(Bill, "bctypeid3", "");
            NewTableHeader["PosUpLoad"] = NETExtendFun.GetValue<bool>(Bill, "posupload", false);
            // The header quantity is rounded to the configured quantity precision, just as every
            // line quantity is.
            NewTableHeader["Qty"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(Bill, "qty", 0), ConfigNum.Pub_Qty);
            NewTableHeader["ToQty"] = 0;
            NewTableHeader["BackQty"] = 0;
            NewTableHeader["TypeItem"] = 0;
            NewTableHeader["SourceVchType"] = NETExtendFun.GetValue<int>(Bill, "sourcevchtype", 0);
            NewTableHeader["BillSource"] = NETExtendFun.GetValue<string>(Bill, "billsource", "");
            // Defaults to the string "0", not an empty string, when ognvchcode is absent.
            NewTableHeader["OgnVchCode"] = NETExtendFun.GetValue<string>(Bill, "ognvchcode", "0");
            NewTableHeader["Transit"] = NETExtendFun.GetValue<string>(Bill, "transit", "");
            NewTableHeader["Address"] = NETExtendFun.GetValue<string>(Bill, "address", "");
            NewTableHeader["LinkMan"] = NETExtendFun.GetValue<string>(Bill, "linkman", "");
            NewTableHeader["LinkTel"] = NETExtendFun.GetValue<string>(Bill, "linktel", "");
            NewTableHeader["CreateDate"] = DateTime.Now.ToShortTimeString();
            // The row becomes part of the table only here, after every column is set.
            _tvpDlyNdxNtf.Rows.Add(NewTableHeader);
        }

        /// <summary>
        /// Walks details, then each product's colour list, then each colour's size list, and emits
        /// one colour row per colour plus one size row per usable size quantity.
        /// </summary>
        protected virtual void Get_NtfDetail(ulong vchcode, Hashtable Bill, VchServiceUtils_OperateBill.VchOpenType opState)
        {
            // Each table is created independently, so a subclass may pre-supply either one.
            if (_tvpDlyNtf == null)
                _tvpDlyNtf = Create_tvpDlyNtf();
            if (_tvpDlyNtfDetail == null)
                _tvpDlyNtfDetail = Create_tvpDlyNtfDetail();

            // The second warehouse and branch pair take precedence; if ktypeid2 is empty both are
            // replaced by the primary pair, so the two values always come from the same pair.
            string myKtypeId = NETExtendFun.GetValue<string>(Bill, "ktypeid2", "");
            string myCode = NETExtendFun.GetValue<string>(Bill, "bctypeid2", "");

            if (string.IsNullOrEmpty(myKtypeId))
            {
                myCode = NETExtendFun.GetValue<string>(Bill, "bctypeid");
                myKtypeId = NETExtendFun.GetValue<string>(Bill, "ktypeid");
            }

            string myTableName = "details";
            // The default operation id depends on the bill type and on bctypeid, falling back to
            // bctypeid2 when bctypeid is absent; products without their own opid use it.
            int myOpID = VchServiceUtils_Config.GetOperationDefaultValue(_DBHelper, int.Parse(this._VchType), NETExtendFun.GetValue<string>(Bill, "bctypeid", NETExtendFun.GetValue<string>(Bill, "bctypeid2")));

            //获取是否开启双单位
            bool myUseDoubleUnit = NETExtendFun.GetValue<bool>(Bill, "UseDoubleUnit", false);
            // Starts at 1 and is not reset per product, so colour rows are numbered 1, 2, 3 and so
            // on across the whole bill.
            int DlyNtfOrder = 1;

            // The bill must carry an IList of product Hashtables under details; each product in
            // turn needs a colour-quantity list.
            foreach (Hashtable myOneProduct in (IList)Bill[myTableName])
            {
                // Products with an empty or null typeid are skipped entirely, so they use no
                // PHRows number.
                if (string.IsNullOrEmpty((string)myOneProduct["typeid"]))
                    continue;

                // Fetches unitrate1 for the product from ptype, with single quotes doubled so the
                // id stays inside its SQL string literal; the result is used only for double-unit
                // products.
                Hashtable g = GetTableData("ptype", "unitrate1", "typeid='" + NETExtendFun.GetValue<string>(myOneProduct, "typeid").Replace("'", "''") + "'", _DBHelper);


                // Each colour entry yields one colour row, even if every one of its sizes is later
                // skipped.
                foreach (Hashtable myColorQty in (IList)myOneProduct[VchServiceUtils_CSDataField.DF_ColorQty])
                {
                    // Read once and written to both the colour row and each of its size rows.
                    int myColorID = NETExtendFun.GetValue<int>(myColorQty, "colorid");
                    DataRow NewTableHeader = this._tvpDlyNtf.NewRow();

                    NewTableHeader["BillType"] = 0;
                    NewTableHeader["Vchcode"] = vchcode;
                    NewTableHeader["Vchtype"] = this._VchType;
                    // DlyOrder is left at 0 in both line tables.
                    NewTableHeader["DlyOrder"] = 0;

                    // stocktype "1" and "2" select two special account ids, and any other value,
                    // including an absent one, selects the ordinary goods account.
                    if (NETExtendFun.GetValue<string>(myOneProduct,"stocktype") == "1")
                    {
                        NewTableHeader["AtypeId"] = VchServiceUtils_BillAtypeId.DF_WL;
                    }
                    else if (NETExtendFun.GetValue<string>(myOneProduct, "stocktype") == "2")
                    {
                        NewTableHeader["AtypeId"] = VchServiceUtils_BillAtypeId.DF_STGoods;
                    }
                    else
                    {
                        NewTableHeader["AtypeId"] = VchServiceUtils_BillAtypeId.DF_Goods;
                    }

                    // Branch and warehouse come from the pair chosen before the loop, not re-read
                    // per product.
                    NewTableHeader["BranchId"] = myCode;
                    NewTableHeader["BtypeId"] = NETExtendFun.GetValue<string>(Bill, "btypeid", "");
                    NewTableHeader["EtypeId"] = NETExtendFun.GetValue<string>(Bill, "etypeid", "");
                    NewTableHeader["KtypeId"] = myKtypeId;
                    NewTableHeader["Dtypeid"] = NETExtendFun.GetValue<string>(Bill, "dtypeid", "");
                    NewTableHeader["PtypeId"] = myOneProduct["typeid"].ToString();
                    // Quantity and totals come from the colour entry, while prices, discount and
                    // tax rate come from the product, so colours of one product share prices but
                    // keep separate amounts.
                    NewTableHeader["Qty"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myColorQty, "qty", 0), ConfigNum.Pub_Qty);
                    NewTableHeader["Discount"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myOneProduct, "discount", 0), ConfigNum.Pub_Discount);
                    NewTableHeader["DiscountPrice"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myOneProduct, "discountprice", 0), ConfigNum.Pub_Price);
                    NewTableHeader["VipCardId"] = 0;
                    NewTableHeader["VipDiscount"] = 100;
                    NewTableHeader["CostPrice"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myOneProduct, "costprice", 0), ConfigNum.Pub_Price);
                    NewTableHeader["CostTotal"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myColorQty, "costtotal", 0), ConfigNum.Pub_Total);
                    // Unlike its neighbours, retailprice is read without an explicit default.
                    NewTableHeader["RetailPrice"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myOneProduct, "retailprice"), ConfigNum.Pub_Price);
                    NewTableHeader["Price"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myOneProduct, "price", 0), ConfigNum.Pub_Price);
                    NewTableHeader["Total"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myColorQty, "total", 0), ConfigNum.Pub_Total);
                    // Recomputed per colour row with the same rule as the header date, so all rows
                    // agree.
                    NewTableHeader["Date"] = Bill.ContainsKey("date") && VchServiceUtils_BillCheck.CheckIsDate(Bill["date"]) ?
                        AppUtils.DateToStr(NETExtendFun.GetValue<string>(Bill, "date")) : AppUtils.DateToStr(DateTime.Today);
                    NewTableHeader["Period"] = 0;
                    NewTableHeader["Tax"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myOneProduct, "tax", 0), ConfigNum.Pub_Tax);
                    NewTableHeader["TaxPrice"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myOneProduct, "taxprice", 0), ConfigNum.Pub_Price);
                    NewTableHeader["TaxTotal"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myColorQty, "taxtotal", 0), ConfigNum.Pub_Total);
                    NewTableHeader["Tax_Total"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myColorQty, "tax_total", 0), ConfigNum.Pub_Total);
                    NewTableHeader["DiscountTotal"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myColorQty, "discounttotal", 0), ConfigNum.Pub_Total);
                    NewTableHeader["CostMode"] = NETExtendFun.GetValue<int>(myOneProduct, "costmode", 0);
                    NewTableHeader["Unit"] = 0;
                    NewTableHeader["ToQty"] = 0;
                    NewTableHeader["IsOver"] = 0;
                    // Column lookup by name falls back to a case-insensitive match, so ColorId,
                    // VipCardId and RetailPrice reach the declared ColorID, VipCardID and
                    // Retailprice columns.
                    NewTableHeader["ColorId"] = myColorID;
                    NewTableHeader["IfSupply"] = 0;

                    NewTableHeader["Convert"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myColorQty, "convert", 0), ConfigNum.Pub_Total);
                    NewTableHeader["BargainTotal"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myColorQty, "bargaintotal", 0), ConfigNum.Pub_Total);
                    NewTableHeader["SaleTrait"] = "";
                    NewTableHeader["PackCode"] = NETExtendFun.GetValue<string>(myColorQty, "packid", "");
                    NewTableHeader["PackRate"] = 0;
                    NewTableHeader["PackQty"] = NETExtendFun.GetValue<decimal>(myColorQty, "packqty", 0);
                    NewTableHeader["Comment"] = NETExtendFun.GetValue<string>(myOneProduct, "comment", "");
                    NewTableHeader["RowOrderNew"] = 0;
                    NewTableHeader["RowOrder"] = NETExtendFun.GetValue<int>(myOneProduct, "roworder", 0);
                    NewTableHeader["CustValue1"] = "";
                    NewTableHeader["CustValue2"] = "";
                    NewTableHeader["CustValue3"] = "";
                    NewTableHeader["CustValue4"] = "";
                    NewTableHeader["CustValue5"] = "";
                    NewTableHeader["CustValue6"] = "";
                    // A product-level opid overrides the default computed for the bill.
                    NewTableHeader["OpID"] = NETExtendFun.GetValue<int>(myOneProduct, "opid", myOpID);
                    // The ptype rate applies only when the bill enables double units and the
                    // product is flagged singleunit. For example, with both true and unitrate1 12,
                    // UnitRate is 12 and SingleUnit is 1; in any other case they are 1 and 0.
                    NewTableHeader["UnitRate"] = myUseDoubleUnit && NETExtendFun.GetValue<bool>(myOneProduct, "singleunit") ? NETExtendFun.GetValue<decimal>(g, "unitrate1", 1) : 1m;
                    NewTableHeader["SingleUnit"] = myUseDoubleUnit && NETExtendFun.GetValue<bool>(myOneProduct, "singleunit") ? 1 : 0;
                    // The same number goes into every size row created below, which is how the two
                    // tables are joined.
                    NewTableHeader["PHRows"] = DlyNtfOrder;
                    NewTableHeader["BackQty"] = 0;
                    NewTableHeader["Tax_Price"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myOneProduct, "tax_price", 0), ConfigNum.Pub_Price);
                    NewTableHeader["OrdDlyorder"] = NETExtendFun.GetValue<int>(myColorQty, "orddlyorder", 0); //订货单行次
                    NewTableHeader["OrdVchcode"] = NETExtendFun.GetValue<ulong>(myOneProduct, "ordvchcode", 0);  //订货单VchCode

                    // The colour-level maximum input quantity comes from aulqty and is rounded
                    // like other quantities.
                    NewTableHeader["DUQty"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(myColorQty, "aulqty", 0), ConfigNum.Pub_Qty);

                    // Each colour entry must carry a size-quantity list; each size is checked on
                    // its own.
                    foreach (Hashtable mySizeQty in (IList)myColorQty[VchServiceUtils_CSDataField.DF_SizeQty])
                    {
                        // A missing or negative sizeid means no real size, so no row is made.
                        if (NETExtendFun.GetValue<int>(mySizeQty, "sizeid", -1) < 0)
                            continue;

                        // The zero test uses the rounded quantity, so a value below the configured
                        // quantity precision counts as zero and is dropped.
                        if (NumberUtils.Round(NETExtendFun.GetValue<decimal>(mySizeQty, "qty"), ConfigNum.Pub_Qty) == 0)
                            continue;

                        // Size rows receive their amounts from the size entry, rounded with the
                        // same precisions as the colour row.
                        DataRow myTableRow = this._tvpDlyNtfDetail.NewRow();
                        myTableRow["DlyOrder"] = 0;
                        myTableRow["VchCode"] = vchcode;
                        // SizeID, ColorID and PHRows together identify the size cell within the
                        // bill.
                        myTableRow["SizeID"] = NETExtendFun.GetValue<int>(mySizeQty, "sizeid");
                        myTableRow["ColorID"] = myColorID;
                        myTableRow["Qty"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(mySizeQty, "qty"), ConfigNum.Pub_Qty);
                        myTableRow["ToQty"] = 0;
                        myTableRow["CostTotal"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(mySizeQty, "costtotal"), ConfigNum.Pub_Total);
                        myTableRow["DiscountTotal"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(mySizeQty, "discounttotal"), ConfigNum.Pub_Total);
                        myTableRow["Convert"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(mySizeQty, "convert"), ConfigNum.Pub_Total);
                        myTableRow["BargainTotal"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(mySizeQty, "bargaintotal"), ConfigNum.Pub_Total);
                        myTableRow["Tax_Total"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(mySizeQty, "tax_total"), ConfigNum.Pub_Total);
                        myTableRow["TaxTotal"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(mySizeQty, "taxtotal"), ConfigNum.Pub_Total);
                        myTableRow["Total"] = NumberUtils.Round(NETExtendFun.GetValue<decimal>(mySizeQty, "total"), ConfigNum.Pub_Total);
                        myTableRow["PHRows"] = DlyNtfOrder;
                        myTableRow["BackQty"] = 0;
                        myTableRow["OrdDlyorder"] = NETExtendFun.GetValue<int>(mySizeQty, "orddlyorder", 0);  //订货单行次

                        //最大可录入数量
                        myTableRow["DUQty"] = 0;
                        // DUQty stays 0 unless the colour carries a size-level maximum list that
                        // has a matching entry.
                        if (myColorQty.ContainsKey(VchServiceUtils_CSDataField.DF_AulSizeQty) && myColorQty[VchServiceUtils_CSDataField.DF_AulSizeQty] != null)
                        {
                            // Takes the first entry with a valid sizeid, a non-zero aulqty and the
                            // same sizeid as the current size; later duplicates are ignored
                            // because of the break.
                            foreach (Hashtable myAulSizeQty in (IList)myColorQty[VchServiceUtils_CSDataField.DF_AulSizeQty])
                            {
                                if (NETExtendFun.GetValue<int>(myAulSizeQty, "sizeid", -1) < 0)
                                    continue;

                                // A zero maximum is treated as not given, so the search moves on
                                // and DUQty can remain 0.
                                if (NETExtendFun.GetValue<decimal>(myAulSizeQty, "aulqty") == 0)
                                    continue;

                                if (NETExtendFun.GetValue<int>(myAulSizeQty, "sizeid") != NETExtendFun.GetValue<int>(mySizeQty, "sizeid"))
                                    continue;

                                // Stored unrounded, unlike the colour-level DUQty.
                                myTableRow["DUQty"] = NETExtendFun.GetValue<decimal>(myAulSizeQty, "aulqty", 0);
                                break;
                            }
                        }
                        // Size rows are added to their table before the parent colour row is
                        // added, and the link between them relies only on PHRows.
                        this._tvpDlyNtfDetail.Rows.Add(myTableRow);

                    }
                    //自定义项
                    for (int j = 1; j <= 6; j++)
                    {
                        // Only custom values present in the product overwrite the empty defaults
                        // set above.
                        if (!myOneProduct.ContainsKey("custvalue" + j.ToString()))
                            continue;

                        string tmpCustValue = NETExtendFun.GetValue<string>(myOneProduct, "custvalue" + j.ToString());

                        // The lower-case custvalue names resolve to the CustValue columns through
                        // the same case-insensitive column lookup.
                        NewTableHeader["custvalue" + j.ToString()] = string.IsNullOrEmpty(tmpCustValue) ? "" : tmpCustValue;
                    }

                    // Advanced once per colour row, after its size rows have taken the current
                    // value.
                    DlyNtfOrder += 1;
                    // The colour row is added last, once its custom values are filled in.
                    this._tvpDlyNtf.Rows.Add(NewTableHeader);
                }
            }
        }
    }
}

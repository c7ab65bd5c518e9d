/*
 * Turns one bill, held as a Hashtable, into a set of DataTables: a header row, one goods row per
 * colour entry of each goods line, per-size detail rows, unique-code rows, payment-account rows
 * and an optional carriage row. The constructor that takes a bill calls Init. Init decides whether
 * the bill is new, edited or accepted and which vchcode to use, then fills the tables in the order
 * Get_tvpBill, Get_BillDataDetail, Get_DlyA and Get_tvpCarriageBill. Each Get_ method creates its
 * table through the matching Create_ method only when it is still null, so later calls append to
 * the same table. The bill's vchtype, kept as text in _VchType, picks many per-type branches, and
 * amounts are rounded with the precision settings in ConfigNum. Init ends by writing the chosen
 * vchcode back into the bill and keeping the bill in _bill; GetRetailAtype separately reads a
 * branch's retail account settings from the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Collections;
using EvdaTra.DB;
using EvdaTra.Common;

namespace EvdaTra.Vch
{
    /// <summary>
    /// Each table field stays null until Init or a Get_ method creates it, and the read-only
    /// overrides return the fields as they stand. A table that was never built therefore reads as
    /// null; for example, _tvpBill and _tvpBillData stay null when Init runs with onlyAtype set.
    /// </summary>
    public class GoodsBillData : IBillDataTool
    {
        /// <summary>
        /// Set only as the last step of Init, after Get_tvpBill may have filled summary and
        /// oldvchcode and after vchcode was replaced. _Bll therefore returns the altered bill, not
        /// the bill as the caller built it.
        /// </summary>
        protected Hashtable _bill = null;
        public override Hashtable _Bll
        {
            get
            {
                return _bill;
            }
        }
        protected DataTable _tvpBill = null;
        public override DataTable tvpBill
        {
            get
            {
                return _tvpBill;
            }
        }
        protected DataTable _tvpBillData = null;
        public override DataTable tvpBillData
        {
            get
            {
                return _tvpBillData;
            }
        }
        protected DataTable _tvpBillDataDetail = null;
        public override DataTable tvpBillDataDetail
        {
            get
            {
                return _tvpBillDataDetail;
            }
        }
        protected DataTable _tvpMoneyBillA = null;
        public override DataTable tvpMoneyBillA
        {
            get
            {
                return _tvpMoneyBillA;
            }
        }
        /// <summary>
        /// The columns of this table depend on m_strIus and m_dVersion at the moment
        /// Create_tvpPtypeUniqueCode runs, so both values must be set before the table is first
        /// built.
        /// </summary>
        protected DataTable _tvpPtypeUniqueCode = null;
        public override DataTable tvpPtypeUniqueCode
        {
            get
            {
                return _tvpPtypeUniqueCode;
            }
        }
        protected DataTable _tvpCarriageBill = null;
        public override DataTable tvpCarriageBill
        {
            get
            {
                return _tvpCarriageBill;
            }
        }
        /// <summary>
        /// Holds the bill's vchtype as text, and every per-type branch compares it with string
        /// literals such as "34" or "222". The comparison is exact text, so a value like "034"
        /// matches none of them and takes the default path. int.Parse is applied to it only when
        /// the goods tables are built.
        /// </summary>
        protected string _VchType;
        /// <summary>
        /// Assigned in Init and then used by the Get_ methods and GetRetailAtype for every query.
        /// Before Init runs it is null.
        /// </summary>
        protected IDBHelper _DBHelper;
        // 管家婆版本
        private double m_dVersion = 0;
        /// <summary>
        /// Searched with Contains for two fixed product names in Create_tvpPtypeUniqueCode.
        /// Together with m_dVersion, it decides whether the unique-code table gets two extra
        /// columns.
        /// </summary>
        private string m_strIus = string.Empty;
        /// <summary>
        /// Stores only the two version values and builds no tables. The table properties stay null
        /// and UserID, ShopName and ConfigNum are left unset, so only the Create_ methods are
        /// usable on an object made this way.
        /// </summary>
        public GoodsBillData(double in_dVersion, string in_strIus)
        {
            m_dVersion = in_dVersion;
            m_strIus = in_strIus;
        }
        /// <summary>
        /// Builds every table from a bill as soon as the object is made. The product name and
        /// version are stored before Init, so the unique-code table built here gets the extra
        /// comment and Usedtype columns where they apply.
        /// </summary>
        public GoodsBillData(Hashtable Bill, string in_strUserID, bool in_bJmOperator, string in_strShopName, IDBHelper dbhelper, Config in_config, double in_dVersion, string in_strIus)
        {
            UserID = in_strUserID;
            IsJmOperator = in_bJmOperator;
            ShopName = in_strShopName;
            ConfigNum = in_config;
            m_dVersion = in_dVersion;
            m_strIus = in_strIus;
            // Init reaches UserID, IsJmOperator, ShopName and ConfigNum through the Get_ methods
            // (summary text, InputNo and rounding precision), so they have to be assigned before
            // this call.
            Init(Bill, dbhelper, false);
        }
        /// <summary>
        /// With onlyAtype set, the header and goods tables are skipped while the payment and
        /// carriage tables are still built. The bill must hold vchtype and savetag; indexing a
        /// missing key yields null, and calling ToString on that null throws.
        /// </summary>
        private void Init(Hashtable Bill, IDBHelper dbhelper, bool onlyAtype)
        {
            if (Bill == null)
                throw new Exception("单据数据为空！");

            _DBHelper = dbhelper;
            _VchType = Bill["vchtype"].ToString();

            VchServiceUtils_OperateBill.VchOpenType OpenType = VchServiceUtils_OperateBill.VchOpenType.New;

            // A savetag of "4" opens the bill as accepted. Any other savetag gives New or Edit.
            if (Bill["savetag"].ToString() != "4")
            {
                // The bill is New only when it has a vchcode key and its sessionid converts to 0;
                // every other case is Edit, including a bill with no vchcode key at all. For
                // example, savetag "1" with sessionid 0 gives New, and the same bill with
                // sessionid 57 gives Edit. Convert.ToUInt64 maps a missing sessionid (null) to 0
                // and throws on a negative value.
                if (Bill.ContainsKey("vchcode") && Convert.ToUInt64(Bill["sessionid"]) == 0)
                    OpenType = VchServiceUtils_OperateBill.VchOpenType.New;
                else
                    OpenType = VchServiceUtils_OperateBill.VchOpenType.Edit;
            }
            else
                OpenType = VchServiceUtils_OperateBill.VchOpenType.Accept;

            // New arises only when sessionid converted to 0, so a new bill always ends up with
            // vchcode 0. Edit and Accept take the sessionid value, and a missing sessionid also
            // gives 0.
            ulong vchcode = 0;
            if (OpenType == VchServiceUtils_OperateBill.VchOpenType.New)
            {
                if (Bill.ContainsKey("sessionid"))
                    vchcode = Convert.ToUInt64(Bill["sessionid"]);
            }
            else
            {
                vchcode = Convert.ToUInt64(Bill["sessionid"]);
            }

            if (!onlyAtype)
            {
                // Get_tvpBill runs while Bill["vchcode"] still holds the caller's value, so for an
                // accepted bill it can copy that value into oldvchcode before the assignment
                // further down replaces it.
                Get_tvpBill(vchcode, OpenType, Bill);                

                Get_BillDataDetail(vchcode, Bill, OpenType);
            }

            // Payment rows and the carriage row are built even when onlyAtype skips the header and
            // goods tables.
            Get_DlyA(vchcode, Bill, OpenType);

            Get_tvpCarriageBill(vchcode, Bill);


            // Replaces the caller's vchcode with the numeric value chosen above. For accepted
            // bills the earlier value survives only in oldvchcode.
            Bill["vchcode"] = vchcode;

            this._bill = Bill;
        }

        /// <summary>
        /// Defines the header table's column names and types. Many amounts and ids are string
        /// columns, so the rounded decimals assigned later are stored as text. Get_tvpBill fills
        /// every column of this table except Checke and IfCheck being read from the bill as given.
        /// </summary>
        public  DataTable Create_tvpBill()
        {
            DataTable table = new DataTable();

            //表初始化
            table.Columns.Add(new DataColumn("BillType", typeof(int)));
            table.Columns.Add(new DataColumn("VchType", typeof(int)));
            table.Columns.Add(new DataColumn("Vchcode", typeof(string)));
            table.Columns.Add(new DataColumn("Draft", typeof(int)));
            table.Columns.Add(new DataColumn("Redold", typeof(string)));
            table.Columns.Add(new DataColumn("Date", typeof(string)));
            table.Columns.Add(new DataColumn("Number", typeof(string)));
            table.Columns.Add(new DataColumn("BtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("BranchId", typeof(string)));
            table.Columns.Add(new DataColumn("BranchId2", typeof(string)));
            table.Columns.Add(new DataColumn("EtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("KtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("KtypeId2", typeof(string)));
            table.Columns.Add(new DataColumn("IfCheck", typeof(string)));
            table.Columns.Add(new DataColumn("Checke", typeof(string)));
            table.Columns.Add(new DataColumn("Period", typeof(Int16)));
            table.Columns.Add(new DataColumn("RedWord", typeof(string)));
            table.Columns.Add(new DataColumn("Account", typeof(string)));
            table.Columns.Add(new DataColumn("InputNo", typeof(string)));
            table.Columns.Add(new DataColumn("Qty", typeof(string)));
            table.Columns.Add(new DataColumn("Total", typeof(string)));
            table.Columns.Add(new DataColumn("InvoiceTag", typeof(Int32))); 
            table.Columns.Add(new DataColumn("InvoiceTotal", typeof(string)));
            table.Columns.Add(new DataColumn("Dtypeid", typeof(string)));
            table.Columns.Add(new DataColumn("VipCardID", typeof(Int32))); 
            table.Columns.Add(new DataColumn("VipDiscount", typeof(string)));
            table.Columns.Add(new DataColumn("BarterType", typeof(Int32))); 
            table.Columns.Add(new DataColumn("InputNO1", typeof(string)));
            table.Columns.Add(new DataColumn("InputNO2", typeof(string)));
            table.Columns.Add(new DataColumn("InputNO3", typeof(string)));
            table.Columns.Add(new DataColumn("InputNO4", typeof(string)));
            table.Columns.Add(new DataColumn("InputNO5", typeof(string)));
            table.Columns.Add(new DataColumn("CheckAndAccept", typeof(Int32))); 
            table.Columns.Add(new DataColumn("IfTally", typeof(bool)));
            table.Columns.Add(new DataColumn("LimitTime", typeof(string)));

            // The columns from DlyVchcode on carry link ids, discounts, payment totals, flags and
            // counters; Get_tvpBill sets most of them to fixed zeros or empty text.
            table.Columns.Add(new DataColumn("DlyVchcode", typeof(string)));
            table.Columns.Add(new DataColumn("ZdDiscount", typeof(string)));
            table.Columns.Add(new DataColumn("ZdDiscountprice", typeof(string)));
            table.Columns.Add(new DataColumn("Preferential", typeof(string)));
            table.Columns.Add(new DataColumn("AcceptState", typeof(string)));
            table.Columns.Add(new DataColumn("AtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("AtypeTotal", typeof(string)));
            table.Columns.Add(new DataColumn("ExpandId", typeof(string)));
            table.Columns.Add(new DataColumn("BackMoney", typeof(string)));
            table.Columns.Add(new DataColumn("IsExported", typeof(bool)));
            table.Columns.Add(new DataColumn("Flag", typeof(Int32))); 
            table.Columns.Add(new DataColumn("YSYFTotal", typeof(string)));
            table.Columns.Add(new DataColumn("ForeignVchcode", typeof(string)));
            table.Columns.Add(new DataColumn("AccountTime", typeof(DateTime)));
            table.Columns.Add(new DataColumn("SiteId", typeof(Int32))); 
            table.Columns.Add(new DataColumn("RetailBackFlag", typeof(bool)));
            table.Columns.Add(new DataColumn("CurrUnDoIntegral", typeof(Int32))); 
            table.Columns.Add(new DataColumn("LastUnDoIntegral", typeof(Int32))); 
            table.Columns.Add(new DataColumn("VerifyFlow", typeof(Int32)));
            table.Columns.Add(new DataColumn("LJYSYFTotal", typeof(string)));
            table.Columns.Add(new DataColumn("ForeVIPBalance", typeof(string)));
            table.Columns.Add(new DataColumn("OrderList", typeof(string)));
            table.Columns.Add(new DataColumn("Summary", typeof(string)));
            table.Columns.Add(new DataColumn("SkipFlag", typeof(bool)));
            table.Columns.Add(new DataColumn("Comment", typeof(string)));
            table.Columns.Add(new DataColumn("Xw_Vsf1", typeof(string)));
            table.Columns.Add(new DataColumn("Xw_Vsf2", typeof(string)));
            table.Columns.Add(new DataColumn("Xw_Vsf3", typeof(string)));
            table.Columns.Add(new DataColumn("Xw_Vsf4", typeof(string)));
            table.Columns.Add(new DataColumn("Xw_Vsf5", typeof(string)));
            table.Columns.Add(new DataColumn("BtypeId2", typeof(string)));
            table.Columns.Add(new DataColumn("BranchId3", typeof(string)));
            table.Columns.Add(new DataColumn("PHID", typeof(Int32))); 
            table.Columns.Add(new DataColumn("PrintNum", typeof(Int32))); 
            table.Columns.Add(new DataColumn("checkdate", typeof(DateTime)));
            table.Columns.Add(new DataColumn("TypeItem", typeof(Int16)));  
            table.Columns.Add(new DataColumn("SourceVchType", typeof(Int32))); 
            table.Columns.Add(new DataColumn("BillSource", typeof(string)));

            // Shipping and source fields. Get_tvpBill copies them straight from the bill with
            // empty-text defaults, and CreateDate is stamped with the current time.
            table.Columns.Add(new DataColumn("OgnVchCode", typeof(string)));
            table.Columns.Add(new DataColumn("NtfList", typeof(string)));
            table.Columns.Add(new DataColumn("Transit", typeof(string)));
            table.Columns.Add(new DataColumn("Address", typeof(string)));
            table.Columns.Add(new DataColumn("LinkMan", typeof(string)));
            table.Columns.Add(new DataColumn("LinkTel", typeof(string)));
            table.Columns.Add(new DataColumn("CreateDate", typeof(DateTime)));
            table.Columns.Add(new DataColumn("Ems", typeof(string)));
            table.Columns.Add(new DataColumn("EMSAddTel", typeof(string)));
            return table;
        }
        /// <summary>
        /// Defines the goods table. Get_BillDataDetailEx writes one row per colour entry of each
        /// goods line, and PHRows numbers these rows so that the size rows in the detail table can
        /// refer back to them.
        /// </summary>
        public  DataTable Create_tvpBillData()
        {
            DataTable table = new DataTable();

            //表初始化
            table.Columns.Add(new DataColumn("BillType", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Vchcode", typeof(string)));
            table.Columns.Add(new DataColumn("Vchtype", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Draft", typeof(Int32))); 
            table.Columns.Add(new DataColumn("DlyOrder", typeof(Int32)));
            table.Columns.Add(new DataColumn("RedOld", typeof(string)));
            table.Columns.Add(new DataColumn("RedWord", typeof(string)));
            table.Columns.Add(new DataColumn("AtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("BtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("BranchId", typeof(string)));
            table.Columns.Add(new DataColumn("EtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("KtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("PtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("Qty", typeof(string)));
            table.Columns.Add(new DataColumn("Discount", typeof(string)));
            table.Columns.Add(new DataColumn("DiscountPrice", typeof(string)));
            table.Columns.Add(new DataColumn("CostPrice", typeof(string)));
            table.Columns.Add(new DataColumn("CostTotal", typeof(string)));
            table.Columns.Add(new DataColumn("Retailprice", typeof(string)));
            table.Columns.Add(new DataColumn("Price", typeof(string)));
            table.Columns.Add(new DataColumn("Total", typeof(string)));
            table.Columns.Add(new DataColumn("TaxPrice", typeof(string)));
            table.Columns.Add(new DataColumn("TaxTotal", typeof(string)));
            table.Columns.Add(new DataColumn("Date", typeof(string)));
            table.Columns.Add(new DataColumn("Usedtype", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Period", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Tax_total", typeof(string)));
            table.Columns.Add(new DataColumn("Tax", typeof(string)));
            table.Columns.Add(new DataColumn("DiscountTotal", typeof(string)));
            table.Columns.Add(new DataColumn("CostMode", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Unit", typeof(Int32))); 
            table.Columns.Add(new DataColumn("WLDZGroup", typeof(Int32))); 
            table.Columns.Add(new DataColumn("PDetail", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Dtypeid", typeof(string)));
            table.Columns.Add(new DataColumn("InvoiceTag", typeof(Int32))); 
            table.Columns.Add(new DataColumn("InvoiceTotal", typeof(string)));
            table.Columns.Add(new DataColumn("ZdDiscount", typeof(string)));
            table.Columns.Add(new DataColumn("ZdDiscountPrice", typeof(string)));
            table.Columns.Add(new DataColumn("Colorid", typeof(Int32))); 
            table.Columns.Add(new DataColumn("BargainTotal", typeof(string)));            
            table.Columns.Add(new DataColumn("VipCardID", typeof(Int32))); 
            table.Columns.Add(new DataColumn("VipDiscount", typeof(string)));
            table.Columns.Add(new DataColumn("IfSupply", typeof(bool)));
            table.Columns.Add(new DataColumn("Convert", typeof(string)));
            table.Columns.Add(new DataColumn("JoinCostPrice", typeof(string)));
            table.Columns.Add(new DataColumn("JoinCostTotal", typeof(string)));
            table.Columns.Add(new DataColumn("MarketDiscount", typeof(string)));
            table.Columns.Add(new DataColumn("MarketDiscount1", typeof(string)));
            table.Columns.Add(new DataColumn("SaleMoney", typeof(string)));
            table.Columns.Add(new DataColumn("PackCode", typeof(string)));
            table.Columns.Add(new DataColumn("PackRate", typeof(string)));
            table.Columns.Add(new DataColumn("PackQty", typeof(string)));
            table.Columns.Add(new DataColumn("ForeignDlyOrder", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Comment", typeof(string)));
            table.Columns.Add(new DataColumn("SiteId", typeof(Int32))); 
            table.Columns.Add(new DataColumn("RowOrder", typeof(Int32))); 
            table.Columns.Add(new DataColumn("SaleMode", typeof(Int32))); 
            table.Columns.Add(new DataColumn("CustValue1", typeof(string)));
            table.Columns.Add(new DataColumn("CustValue2", typeof(string)));
            table.Columns.Add(new DataColumn("CustValue3", typeof(string)));
            table.Columns.Add(new DataColumn("CustValue4", typeof(string)));
            table.Columns.Add(new DataColumn("CustValue5", typeof(string)));
            table.Columns.Add(new DataColumn("CustValue6", typeof(string)));
            table.Columns.Add(new DataColumn("OpID", typeof(Int32))); 
            table.Columns.Add(new DataColumn("PHRows", typeof(Int32))); 
            table.Columns.Add(new DataColumn("UnitRate", typeof(string)));
            table.Columns.Add(new DataColumn("SingleUnit", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Tax_price", typeof(string)));

            table.Columns.Add(new DataColumn("OrdDlyorder", typeof(string)));
            table.Columns.Add(new DataColumn("NtfDlyOrder", typeof(string)));

            table.Columns.Add(new DataColumn("OrdVchcode", typeof(string)));
            table.Columns.Add(new DataColumn("NtfVchcode", typeof(string)));
            table.Columns.Add(new DataColumn("DUQty", typeof(string)));
            table.Columns.Add(new DataColumn("JcQty", typeof(string)));

            // Set to 0 or 1 by Get_BillDataDetailEx; see the ptypestate rule there.
            table.Columns.Add(new DataColumn("ptypestate", typeof(Int32)));
            return table;
        }
        /// <summary>
        /// Defines the per-size detail table. Each row copies PHRows from its colour row in the
        /// goods table, which is how a size row is tied to its parent row.
        /// </summary>
        public  DataTable Create_tvpBillDataDetail()
        {
            DataTable table = new DataTable();

            //表初始化
            table.Columns.Add(new DataColumn("DlyOrder", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Draft", typeof(Int32))); 
            table.Columns.Add(new DataColumn("SizeID", typeof(Int32))); 
            table.Columns.Add(new DataColumn("ColorID", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Qty", typeof(string)));
            table.Columns.Add(new DataColumn("Total", typeof(string)));
            table.Columns.Add(new DataColumn("TaxTotal", typeof(string)));
            table.Columns.Add(new DataColumn("Tax_Total", typeof(string)));
            table.Columns.Add(new DataColumn("BargainTotal", typeof(string)));
            table.Columns.Add(new DataColumn("Convert", typeof(string)));
            table.Columns.Add(new DataColumn("DiscountTotal", typeof(string)));
            table.Columns.Add(new DataColumn("CostTotal", typeof(string)));
            table.Columns.Add(new DataColumn("SaleMoney", typeof(string)));
            table.Columns.Add(new DataColumn("JoinCostTotal", typeof(string)));
            table.Columns.Add(new DataColumn("Usedtype", typeof(Int32))); 
            table.Columns.Add(new DataColumn("PHRows", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Vchcode", typeof(string)));
            table.Columns.Add(new DataColumn("OrdDlyorder", typeof(Int32))); 
            table.Columns.Add(new DataColumn("NtfDlyOrder", typeof(Int32))); 
            table.Columns.Add(new DataColumn("GoodsNumber", typeof(string)));
            table.Columns.Add(new DataColumn("ProduceDate", typeof(string)));
            table.Columns.Add(new DataColumn("ValidDate", typeof(string)));
            table.Columns.Add(new DataColumn("NumberOrder", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Vchtype", typeof(Int32))); 
            table.Columns.Add(new DataColumn("DUQty", typeof(string)));
            table.Columns.Add(new DataColumn("JcQty", typeof(string)));
            return table;
        }
        /// <summary>
        /// Defines the payment-account table. Get_DlyAEx writes one row for each non-zero payment
        /// entry it collects, with PayTypeId marking the kind of payment.
        /// </summary>
        public  DataTable Create_tvpMoneyBillA()
        {
            DataTable table = new DataTable();


            //表初始化
            table.Columns.Add(new DataColumn("BillType", typeof(Int32))); 
            table.Columns.Add(new DataColumn("VchType", typeof(Int32)));
            table.Columns.Add(new DataColumn("VchCode", typeof(string)));
            table.Columns.Add(new DataColumn("Draft", typeof(Int32)));
            table.Columns.Add(new DataColumn("AtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("BtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("BranchId", typeof(string)));
            table.Columns.Add(new DataColumn("EtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("KtypeId", typeof(string)));
            table.Columns.Add(new DataColumn("Total", typeof(string)));
            table.Columns.Add(new DataColumn("Date", typeof(string)));
            table.Columns.Add(new DataColumn("Period", typeof(Int32))); 
            table.Columns.Add(new DataColumn("UsedType", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Comment", typeof(string)));
            table.Columns.Add(new DataColumn("WLDZGroup", typeof(Int32))); 
            table.Columns.Add(new DataColumn("DlyOrder", typeof(Int32))); 
            table.Columns.Add(new DataColumn("Dtypeid", typeof(string)));
            table.Columns.Add(new DataColumn("InvoiceTag", typeof(Int32))); 
            table.Columns.Add(new DataColumn("InvoiceTotal", typeof(string)));
            table.Columns.Add(new DataColumn("RedOld", typeof(string)));
            table.Columns.Add(new DataColumn("RedWord", typeof(string)));
            table.Columns.Add(new DataColumn("VipCardID", typeof(Int32))); 
            table.Columns.Add(new DataColumn("XtypeID", typeof(string)));
            table.Columns.Add(new DataColumn("PayTypeId", typeof(string))); 

            return table;
        }
        /// <summary>
        /// Defines the table of unique codes. It gets one row per non-empty code listed under a
        /// size entry of a goods line.
        /// </summary>
        public  DataTable Create_tvpPtypeUniqueCode()
        {
            DataTable table = new DataTable();

            //表初始化
            table.Columns.Add(new DataColumn("VchCode", typeof(string)));
            table.Columns.Add(new DataColumn("PtypeID", typeof(string)));
            table.Columns.Add(new DataColumn("ColorID", typeof(Int32))); 
            table.Columns.Add(new DataColumn("SizeID", typeof(Int32))); 
            table.Columns.Add(new DataColumn("UniqueCode", typeof(string)));
            table.Columns.Add(new DataColumn("dlyorder", typeof(Int32))); 
            table.Columns.Add(new DataColumn("TracePrice", typeof(string)));
            table.Columns.Add(new DataColumn("TraceDisCount", typeof(string)));
            table.Columns.Add(new DataColumn("Tax", typeof(string)));
            table.Columns.Add(new DataColumn("TaxPrice", typeof(string)));

            #region 母婴
            // The two extra columns appear only when m_strIus contains the first product name and
            // m_dVersion is at least 2.7, or contains the second name and the version is at least
            // 9.9. Get_BillDataDetailEx never assigns them, so in its rows they stay DBNull.
            if ((m_strIus.Contains("母婴用品管理系统") && m_dVersion >= 2.7)||
                (m_strIus.Contains("管家婆服装") && m_dVersion >= 9.9))
            {
                table.Columns.Add(new DataColumn("comment", typeof(string)));
                table.Columns.Add(new DataColumn("Usedtype", typeof(string)));
            }
            #endregion
            return table;
        }
        /// <summary>
        /// Defines the carriage table, which receives at most one row per Get_tvpCarriageBill call.
        /// </summary>
        public  DataTable Create_tvpCarriageBill()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("Vchcode", typeof(string)));
            dt.Columns.Add(new DataColumn("PayMode", typeof(Int32))); 
            dt.Columns.Add(new DataColumn("IsDSK", typeof(bool)));
            dt.Columns.Add(new DataColumn("CarriageTotal", typeof(string)));
            dt.Columns.Add(new DataColumn("BtypeID", typeof(string)));
            dt.Columns.Add(new DataColumn("TrackNumber", typeof(string)));
            dt.Columns.Add(new DataColumn("Atypeid", typeof(string)));
            dt.Columns.Add(new DataColumn("AtypeTotal", typeof(string)));
            dt.Columns.Add(new DataColumn("dskTotal", typeof(string)));
            return dt;
        }
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for
        /// example, O'Neil becomes O''Neil. A null value gives an empty string.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
        /// <summary>
        /// Accepts only integer-style text: digits with optional surrounding white space and a
        /// leading sign, read with the invariant culture. Anything else becomes "0", including
        /// null, empty text and "12.5"; for example, " 42 " gives "42".
        /// </summary>
        private static string SqlNumber(string value)
        {
            decimal number;
            return decimal.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
                ? number.ToString(CultureInfo.InvariantCulture)
                : "0";
        }
        /// <summary>
        /// Returns the first settings row for the branch and vchtype, or null when there is none.
        /// It then replaces the WeChat and Alipay accounts with those recorded on the bill. When
        /// hasPower is set, it clears the cash and card accounts that FN_GetPowerRangeAList does
        /// not return for UserID.
        /// </summary>
        protected Hashtable GetRetailAtype(string BranchId, string vchtype,bool hasPower, bool isPos = false, string vchcode = "")
        {
            // {0} is the branch id, {1} the vchtype and {2} the row source. Each of the five Atype
            // joins adds a full name, and ISNULL turns a missing match into empty text.
            string format = @"SELECT r.*,ISNULL(a.FullName,'') AS acashfullname,ISNULL(aa.FullName,'') AS acardfullname,ISNULL(aaa.FullName,'') AS aticketfullname
                                ,ISNULL(wx.FullName,'') AS wcardfullname
                                ,ISNULL(zfb.FullName,'') AS zcardfullname
                                FROM {2} r LEFT JOIN Atype a ON a.typeid = r.acash AND a.BranchID = r.TypeID 
								LEFT JOIN atype aa ON aa.TypeID = r.ACard AND aa.BranchID = r.TypeId 
								LEFT JOIN Atype aaa ON aaa.TypeID =r.ATicket AND aaa.BranchID = r.TypeId 
								LEFT JOIN Atype wx ON wx.TypeID =r.wxatypeid AND wx.BranchID = r.TypeId 
								LEFT JOIN Atype zfb ON zfb.TypeID =r.zfbatypeid AND zfb.BranchID = r.TypeId 
                                WHERE r.TypeId = '{0}' and r.vchtype={1}";
            // With isPos set, the source is a derived table built from the Shop row linked to the
            // bill through RetailBill and RetailCompatable. It fixes vchtype at 12 and acard at
            // empty text, so the WHERE clause matches only when vchtype is "12"; any other vchtype
            // returns null. Without isPos, the RetailAtype table is read.
            format = string.Format(format, SqlQuote(BranchId), SqlNumber(vchtype), isPos? string.Format(" (SELECT Branchid AS typeid,CashAtypeid AS acash,'' AS acard,qatypeid AS aticket,'' AS explain,tax AS taxrate,0 AS repid,12 AS vchtype,wxatypeid, zfbatypeid  FROM dbo.Shop WHERE ShopId IN (SELECT b.ShopID FROM dbo.RetailBill a INNER JOIN dbo.RetailCompatable b ON a.Vchcode = b.Vchcode AND a.Vchcode={0})) ",SqlNumber(vchcode)):" RetailAtype ");
            Hashtable data = _DBHelper.Select(format, null).FirstOrDefault();
            if (data == null)
                return data;
            // An empty vchcode or "0" skips the PayType lookup, so the configured WeChat and
            // Alipay accounts stay in place.
            if(!string.IsNullOrEmpty(vchcode) && vchcode != "0")
            {
                // Pay type ids "4" and "5" are the codes Get_DlyAEx writes for WeChat and Alipay
                // rows. The first matching row of each kind supplies the account.
                var paytypes = _DBHelper.Select(string.Format(@"SELECT Atypeid,PayTypeId FROM dbo.PayType WHERE Vchcode={0}",SqlNumber(vchcode)));

                // When no matching row exists, ?? gives an empty table, so the account reads as
                // empty and the setting is left unchanged.
                var wxpaytype = paytypes.Cast<Hashtable>().FirstOrDefault(i => i.GetValue<string>("paytypeid","") == "4") ?? new Hashtable();
                var alipaytype = paytypes.Cast<Hashtable>().FirstOrDefault(i => i.GetValue<string>("paytypeid","") == "5") ?? new Hashtable();
                var q_wxAcc = wxpaytype.GetValue<string>("atypeid","");
                var q_alipayAcc = alipaytype.GetValue<string>("atypeid","");
                if(!string.IsNullOrEmpty(q_wxAcc))
                {
                    data["wxatypeid"] = q_wxAcc;
                }
                if(!string.IsNullOrEmpty(q_alipayAcc))
                {
                    data["zfbatypeid"] = q_alipayAcc;
                }
            }
            // Without hasPower, the data is returned without any permission filtering.
            if (!hasPower)
                return data;
            // Only the cash and card accounts are checked. The ticket, WeChat and Alipay accounts
            // are returned unfiltered. An empty account id skips its query.
            if (!string.IsNullOrEmpty(data.GetValue<string>("acash")))
            {
                // If the range function returns no row for this user, account and branch, the id
                // and its full name are both cleared.
                Hashtable powerData = _DBHelper.Select(string.Format(@"select top 1 typeid from dbo.FN_GetPowerRangeAList('{0}','{1}','{2}')", SqlQuote(UserID), SqlQuote(data.GetValue<string>("acash")), SqlQuote(BranchId))).FirstOrDefault();
                if (powerData == null)
                {
                    data["acash"] = "";
                    data["acashfullname"] = "";
                }
            }
            if (!string.IsNullOrEmpty(data.GetValue<string>("acard")))
            {
                Hashtable powerData = _DBHelper.Select(string.Format(@"select top 1 typeid from dbo.FN_GetPowerRangeAList('{0}','{1}','{2}')", SqlQuote(UserID), SqlQuote(data.GetValue<string>("acard")), SqlQuote(BranchId))).FirstOrDefault();
                if (powerData == null)
                {
                    data["acard"] = "";
                    data["acardfullname"] = "";
                }
            }
            return data;
        }

        #region 话单tvpBill表填充
        /// <summary>
        /// Builds the single header row from bill fields, with fixed defaults for most status
        /// columns. It may also write summary and oldvchcode into the bill. Each call appends one
        /// more row.
        /// </summary>
        protected virtual void Get_tvpBill(ulong vchcode, VchServiceUtils_OperateBill.VchOpenType opState, Hashtable Bill)
        {
            // Vchtype 173 always gets a fixed summary text, replacing whatever the bill held.
            if (_VchType == "173")
                Bill["summary"] = "期初委托代销发出";
            else
            {
                // Other types fill the summary only when it is empty and AppUtils.CheckSysCon(33,
                // 0, _DBHelper) returns 1. The text comes from VchServiceUtils.GetComment, which
                // is given the operator flag, shop name and config.
                if ((Bill.GetValue<string>("summary") == "") && (AppUtils.CheckSysCon(33, 0, _DBHelper) == 1))
                    Bill["summary"] = VchServiceUtils.GetComment(Bill, IsJmOperator, ShopName, _DBHelper, ConfigNum);
            }

            if (opState == VchServiceUtils_OperateBill.VchOpenType.Accept)
                Bill["oldvchcode"] = Bill.GetValue<string>("vchcode");

            if (_tvpBill == null)
                _tvpBill = Create_tvpBill();
            DataRow dr = _tvpBill.NewRow();

            dr["BillType"] = 0;
            dr["VchType"] = _VchType;
            dr["Vchcode"] = vchcode;
            // Draft is 4 for an accepted bill and 1 otherwise. The goods, detail and payment rows
            // follow the same rule.
            dr["Draft"] = opState == VchServiceUtils_OperateBill.VchOpenType.Accept ? 4 : 1;
            dr["Redold"] = "F";
            // Falls back to today's date when the bill has no date or the value fails CheckIsDate.
            // The goods and payment rows use the same rule.
            dr["Date"] = Bill.ContainsKey("date") && VchServiceUtils_BillCheck.CheckIsDate(Bill["date"]) ? AppUtils.DateToStr(Bill.GetValue<string>("date")) : AppUtils.DateToStr(DateTime.Today);
            dr["Number"] = Bill.GetValue<string>("number", "");
            dr["BtypeId"] = Bill.GetValue<string>("btypeid", "");
            dr["BranchId"] = Bill.GetValue<string>("bctypeid", "");
            dr["BranchId2"] = Bill.GetValue<string>("bctypeid2", "");
            dr["EtypeId"] = Bill.GetValue<string>("etypeid", "");
            dr["KtypeId"] = Bill.GetValue<string>("ktypeid", "");
            dr["KtypeId2"] = Bill.GetValue<string>("ktypeid2", "");
            dr["IfCheck"] = Bill.GetValue<int>("ifcheck", 0);
            dr["Checke"] = Bill.GetValue<string>("checke", "");
            dr["Period"] = 0;
            dr["RedWord"] = "F";
            dr["Account"] = Bill.GetValue<string>("account", "");
            // A non-accepted bill whose account is COMMONPOSLSJC gets Draft 10 instead of 1. An
            // accepted bill keeps 4.
            if (dr["Account"].ToString() == "COMMONPOSLSJC" && !(opState == VchServiceUtils_OperateBill.VchOpenType.Accept))
            {
                dr["Draft"] = 10;
            }
            dr["Qty"] = NumberUtils.Round(Bill.GetValue<decimal>("qty", 0), ConfigNum.Pub_Qty);
            dr["Total"] = NumberUtils.Round(Bill.GetValue<decimal>("total", 0), ConfigNum.Pub_Total);
            dr["InvoiceTag"] = 0;
            dr["InvoiceTotal"] = NumberUtils.Round(Bill.GetValue<decimal>("invoicetotal", 0), ConfigNum.Pub_Total);
            dr["Dtypeid"] = Bill.GetValue<string>("dtypeid", "");
            dr["VipCardID"] = Bill.GetValue<int>("vipcardid", 0);
            dr["VipDiscount"] = Bill.GetValue<int>("vipdiscount", 0);
            dr["BarterType"] = Bill.GetValue<int>("bartertype", 0);
            dr["InputNO1"] = Bill.GetValue<string>("inputno1", "");
            dr["InputNO2"] = Bill.GetValue<string>("inputno2", "");
            dr["InputNO3"] = Bill.GetValue<string>("inputno3", "");
            dr["InputNO4"] = Bill.GetValue<string>("inputno4", "");
            dr["InputNO5"] = Bill.GetValue<string>("inputno5", "");
            // A non-accepted bill takes inputno from the bill, with the current UserID passed as
            // the default. An accepted bill keeps the bill's inputno (empty by default) and writes
            // UserID into InputNo4, replacing the inputno4 copied a few lines above.
            if (!(opState == VchServiceUtils_OperateBill.VchOpenType.Accept))
            {
                dr["InputNo"] = Bill.GetValue<string>("inputno", UserID);
            }
            else if (opState == VchServiceUtils_OperateBill.VchOpenType.Accept)
            {
                dr["InputNo"] = Bill.GetValue<string>("inputno", "");
                dr["InputNo4"] = UserID;
            }

            // For vchtype 235 or 236 the value follows inputno2 and inputno3, and the later check
            // wins. Only inputno2 set gives 1, inputno3 set gives 2, and neither gives 0. Other
            // types get 1 when accepted and 0 otherwise.
            int CheckAndAccept = 0;
            if (_VchType == "235" || _VchType == "236")
            {
                if (Bill.ContainsKey("inputno2") && !string.IsNullOrEmpty(Bill.GetValue<string>("inputno2")))
                {
                    CheckAndAccept = 1;
                }
                if (Bill.ContainsKey("inputno3") && !string.IsNullOrEmpty(Bill.GetValue<string>("inputno3")))
                {
                    CheckAndAccept = 2;
                }
            }
            else if (opState == VchServiceUtils_OperateBill.VchOpenType.Accept)
            {
                CheckAndAccept = 1;
            }
            dr["CheckAndAccept"] = CheckAndAccept;
            dr["IfTally"] = 0;
            dr["LimitTime"] = Bill.GetValue<string>("limittime", "");
            // Vchtype 35 takes dlyvchcode from the bill. Other types link to the original vchcode
            // only when accepted and use 0 otherwise.
            if (_VchType == "35")
            {
                dr["DlyVchcode"] = Bill.GetValue<ulong>("dlyvchcode");
            }
            else
                dr["DlyVchcode"] = opState == VchServiceUtils_OperateBill.VchOpenType.Accept ? Bill.GetValue<ulong>("oldvchcode") : 0;
            dr["ZdDiscount"] = Bill.GetValue<decimal>("zddiscount", 0);
            dr["ZdDiscountprice"] = Bill.GetValue<decimal>("zddiscountprice", 0);
            dr["Preferential"] = Bill.GetValue<decimal>("preferential", 0);
            dr["AcceptState"] = "";
            dr["AtypeId"] = Bill.GetValue<string>("atypeid", "");
            dr["AtypeTotal"] = Bill.GetValue<decimal>("atypetotal", 0);
            dr["ExpandId"] = Bill.GetValue<string>("expandid", "");
            dr["BackMoney"] = NumberUtils.Round(Bill.GetValue<decimal>("backmoney", 0), ConfigNum.Pub_Qty);
            dr["IsExported"] = 0;
            dr["Flag"] = 0;
            dr["YSYFTotal"] = 0;
            dr["ForeignVchcode"] = 0;
            // AccountTime gets today's date as yyyy-MM-dd text. checkdate below also defaults to
            // that text when the bill has none.
            dr["AccountTime"] = DateTime.Now.ToString("yyyy-MM-dd");
            dr["SiteId"] = Bill.GetValue<int>("siteid", 0);
            dr["RetailBackFlag"] = 0;
            dr["CurrUnDoIntegral"] = 0;
            dr["LastUnDoIntegral"] = 0;
            // VerifyFlow is passed "0" as its default.
            dr["VerifyFlow"] = Bill.GetValue<string>("verifyflow", "0");
            dr["LJYSYFTotal"] = 0;
            dr["ForeVIPBalance"] = 0;
            dr["OrderList"] = Bill.GetValue<string>("orderlist", "");
            dr["Summary"] = Bill.GetValue<string>("summary", "");
            dr["SkipFlag"] = Bill.GetValue<int>("skipflag", 0);
            dr["Comment"] = Bill.GetValue<string>("comment", "");
            // Xw_Vsf1 carries the bill's etypeid2. The other four Xw_Vsf columns are always empty.
            dr["Xw_Vsf1"] = Bill.GetValue<string>("etypeid2", "");
            dr["Xw_Vsf2"] = "";
            dr["Xw_Vsf3"] = "";
            dr["Xw_Vsf4"] = "";
            dr["Xw_Vsf5"] = "";
            dr["BtypeId2"] = "";
            dr["BranchId3"] = Bill.GetValue<string>("bctypeid3", "");
            dr["PHID"] = Bill.GetValue<int>("phid", 0);
            dr["PrintNum"] = 0;
            dr["checkdate"] = Bill.GetValue<string>("checkdate", DateTime.Now.ToString("yyyy-MM-dd"));
            dr["TypeItem"] = 0;
            dr["SourceVchType"] = Bill.GetValue<int>("sourcevchtype", 0);
            dr["BillSource"] = Bill.GetValue<string>("billsource", "");

            // OgnVchCode is passed "0" as its default, while the other source fields default to
            // empty text.
            dr["OgnVchCode"] = Bill.GetValue<string>("ognvchcode", "0");
            dr["NtfList"] = Bill.GetValue<string>("ntflist", "");
            dr["Transit"] = Bill.GetValue<string>("transit", "");
            dr["Address"] = Bill.GetValue<string>("address", "");
            dr["LinkMan"] = Bill.GetValue<string>("linkman", "");
            dr["LinkTel"] = Bill.GetValue<string>("linktel", "");
            dr["CreateDate"] = DateTime.Now.ToShortTimeString();
            dr["Ems"] = Bill.GetValue<string>("ems", "");
            dr["EMSAddTel"] = Bill.GetValue<string>("emsaddtel", "");

            // The balance is fetched again only for vchtypes that CheckVch_YSYFTotal marks and
            // only for savetag 1, 2 or 4; otherwise both columns keep the 0 set above.
            string savetag = Bill.GetValue<string>("savetag");
            if ((VchServiceUtils_VchSet.CheckVch_YSYFTotal(_VchType) != 0) &&
                (savetag == "1" || savetag == "2" || savetag == "4"))
            {
                Hashtable ysyf = VchServiceUtils_BaseInfo.GetBtypeYSYF(_DBHelper, Bill, ConfigNum);

                decimal ysyftotal = ysyf.GetValue<decimal>("ysyftotal");
                decimal bill_ysyftotal = Bill.GetValue<decimal>("ysyftotal", 0);
                // The running total is shifted by the change between the fetched balance and the
                // balance on the bill. For example, a bill balance of 100, a running total of 150
                // and a fetched balance of 120 give 150 - (120 - 100) = 130, so the header stores
                // 120 and 130.
                decimal ljysyftotal = Bill.GetValue<decimal>("ljysyftotal", 0) - (ysyftotal - bill_ysyftotal);

                dr["YSYFTotal"] = ysyftotal;
                dr["LJYSYFTotal"] = ljysyftotal;
            }
            _tvpBill.Rows.Add(dr);
        }

        /// <summary>
        /// The table is created before the checks, so it is non-null after Init even when it stays
        /// empty. A row is added only for vchtype 11 or 222 and only when btypeid_wl is set.
        /// </summary>
        protected virtual void Get_tvpCarriageBill(ulong vchcode, Hashtable Bill)
        {
            if (_tvpCarriageBill == null) _tvpCarriageBill = Create_tvpCarriageBill();

            if (_VchType != "11" && _VchType != "222")
                return;
            if (!Bill.ContainsKey("btypeid_wl") || string.IsNullOrEmpty(Bill.GetValue<string>("btypeid_wl")))
                return;
            DataRow dr = _tvpCarriageBill.NewRow();
            dr["Vchcode"] = vchcode;
            dr["PayMode"] = Bill.GetValue<int>("paymode", 0);
            dr["IsDSK"] = Bill.GetValue<int>("isdsk", 0);
            // Money columns are rounded with Pub_Total, and the integer isdsk is stored in the
            // boolean IsDSK column.
            dr["CarriageTotal"] = NumberUtils.Round(Bill.GetValue<decimal>("carriagetotal", 0), ConfigNum.Pub_Total);
            dr["BtypeID"] = Bill.GetValue<string>("btypeid_wl", "");
            dr["TrackNumber"] = Bill.GetValue<string>("tracknumber", "");
            dr["Atypeid"] = Bill.GetValue<string>("fkatypeid", "");
            dr["AtypeTotal"] = NumberUtils.Round(Bill.GetValue<decimal>("fktotal", 0), ConfigNum.Pub_Total);
            dr["dskTotal"] = NumberUtils.Round(Bill.GetValue<decimal>("dsktotal", 0), ConfigNum.Pub_Total);
            _tvpCarriageBill.Rows.Add(dr);
        }
        #endregion
        #region 话单tvpBillData，tvpBillDataDetail，tvpPtypeUniqueCode表填充
        /// <summary>
        /// Passes a null objSetValue, so hasCarReport is false and every SaveBillDetail_GetValue
        /// call gets no override table.
        /// </summary>
        protected virtual void Get_BillDataDetail(ulong vchcode, Hashtable Bill, VchServiceUtils_OperateBill.VchOpenType opState)
        {
            Get_BillDataDetailEx(vchcode, Bill, opState, null);
        }
        /// <summary>
        /// Walks the grid list, then each goods line's colour entries and then each colour's size
        /// entries. Each colour entry gives one goods row; each size entry with a quantity gives
        /// one detail row and, for most types, unique-code rows. Values in objSetValue can replace
        /// the bill's btypeid, warehouse, usedtype and grid key.
        /// </summary>
        protected virtual void Get_BillDataDetailEx(ulong vchcode, Hashtable Bill, VchServiceUtils_OperateBill.VchOpenType opState, Hashtable objSetValue)
        {
            if (_tvpBillData == null)
                _tvpBillData = Create_tvpBillData();

            if (_tvpBillDataDetail == null)
                _tvpBillDataDetail = Create_tvpBillDataDetail();

            if (_tvpPtypeUniqueCode == null)
                _tvpPtypeUniqueCode = Create_tvpPtypeUniqueCode();

            // Vchtype 222 and 234 use the second warehouse, ktypeid2; all others use ktypeid.
            string ktypeid = SaveBillDetail_GetValue((_VchType == "222" || _VchType == "234") ? "ktypeid2" : "ktypeid", objSetValue, Bill, "");

            string branchid = "";
            // The branch comes from the first stock row for that warehouse and is empty when no
            // row exists. Every goods row of the bill shares it.
            DataRow drBranch = _DBHelper.SelectFirstRow(string.Format("select top 1 branchid from stock where typeid='{0}'", SqlQuote(ktypeid)));
            if (drBranch != null)
                branchid = drBranch.GetValue<string>("branchid", "");
            // The grid list key is read from objSetValue's griddatafield, with "details" passed as
            // the default. If the bill holds no list under that key, the foreach below throws on
            // the null value.
            string griddatafield = SaveBillDetail_GetValue("griddatafield", objSetValue, null, "details");
            bool hasCarReport = false;
            // Only an objSetValue whose usedtype is "2" turns on hasCarReport. It then passes -1
            // instead of the vchtype to GetSupplyOpID and marks the size rows with Usedtype "2".
            if (objSetValue != null && objSetValue.ContainsKey("usedtype") && objSetValue.GetValue<string>("usedtype") == "2")
            {
                hasCarReport = true;
            }

            // The key for the operation lookups is bctypeid2, or bctypeid when bctypeid2 is empty.
            string supplyOpIDkey = Bill.GetValue<string>("bctypeid2");
            if (string.IsNullOrEmpty(supplyOpIDkey))
            {
                supplyOpIDkey = Bill.GetValue<string>("bctypeid");
            }
            // int.Parse throws when the vchtype is not an integer.
            int supplyOpID = VchServiceUtils_Config.GetSupplyOpID(_DBHelper, hasCarReport ? -1 : int.Parse(_VchType), supplyOpIDkey);
            int opid = VchServiceUtils_Config.GetOperationDefaultValue(_DBHelper, int.Parse(_VchType), supplyOpIDkey);
            bool dslunit = Bill.GetValue<bool>("UseDoubleUnit", false);

            // PHRows numbering starts at 1 and keeps counting across all goods lines without
            // resetting. For example, two lines with two and one colour entries give rows 1, 2 and
            // 3, and each size row reuses its colour row's number.
            int phrows = 1;
            foreach (Hashtable griddata in (IList)Bill[griddatafield])
            {
                // Lines without a typeid are skipped and do not use up a PHRows number.
                if (string.IsNullOrEmpty(griddata.GetValue<string>("typeid")))
                    continue;

                // One ptype lookup per goods line, used only for UnitRate when double units apply.
                Hashtable objct = GetTableData("ptype", "unitrate1", "typeid='" + SqlQuote(griddata.GetValue<string>("typeid")) + "'", _DBHelper);

                #region  单据普通货品
                foreach (Hashtable griddata1 in (IList)griddata[VchServiceUtils_CSDataField.DF_ColorQty])
                {
                    DataRow dr = _tvpBillData.NewRow();

                    int colorid = griddata1.GetValue<int>("colorid");
                    decimal qty = NumberUtils.Round(griddata1.GetValue<decimal>("qty", 0), ConfigNum.Pub_Qty);
                    decimal jcqty = NumberUtils.Round(griddata1.GetValue<decimal>("jcqty", 0), ConfigNum.Pub_Qty);
                    // The line price is used unless it rounds to 0 while qty is not 0; in that
                    // case the colour total divided by qty is used. For example, price 0, total 25
                    // and qty 4 give 6.25 before rounding with Pub_Price. A qty of 0 keeps 0, so
                    // there is no division. DiscountPrice, TaxPrice and Tax_price follow the same
                    // pattern with bargaintotal and tax_total.
                    decimal price = NumberUtils.Round(griddata.GetValue<decimal>("price", 0), ConfigNum.Pub_Price) == 0 && qty != 0
                                        ? NumberUtils.Round(griddata1.GetValue<decimal>("total") / qty, ConfigNum.Pub_Price)
                                        : NumberUtils.Round(griddata.GetValue<decimal>("price", 0), ConfigNum.Pub_Price);
                    // Discount is passed 100 as its default, which differs from the other amounts.
                    decimal discount = NumberUtils.Round(griddata.GetValue<decimal>("discount", 100), ConfigNum.Pub_Discount);
                    decimal tax_total = NumberUtils.Round(griddata1.GetValue<decimal>("tax_total", 0), ConfigNum.Pub_Total);
                    decimal marketdiscount = NumberUtils.Round(griddata.GetValue<decimal>("marketdiscount", 0), ConfigNum.Pub_Discount);
                    // Sale money is the taxed total minus its rounded market-discount share. For
                    // example, tax_total 200 and marketdiscount 15 give 200 - 30 = 170.
                    decimal saleMoney = tax_total - NumberUtils.Round((tax_total * marketdiscount / 100), ConfigNum.Pub_Total);

                    dr["BillType"] = 0;
                    dr["Vchcode"] = vchcode;
                    dr["Vchtype"] = _VchType;
                    dr["Draft"] = opState == VchServiceUtils_OperateBill.VchOpenType.Accept ? 4 : 1;
                    dr["DlyOrder"] = 0;
                    dr["RedOld"] = "F";
                    dr["RedWord"] = "F";
                    // Vchtype 139 always gives 1. Other types give 1 whenever the line's
                    // ptypestate text is non-empty, even "0", and 0 only when it is empty.
                    dr["ptypestate"] = _VchType == "139" ? 1
                                       : string.IsNullOrEmpty(griddata.GetValue<string>("ptypestate", "")) ? 0 : 1;
                    // A stocktype of "1" or "2" selects the DF_WL or DF_STGoods account, and any
                    // other value gives DF_Goods.
                    if (griddata.GetValue<string>("stocktype") == "1")
                    {
                        dr["AtypeId"] = VchServiceUtils_BillAtypeId.DF_WL;
                    }
                    else if (griddata.GetValue<string>("stocktype") == "2")
                    {
                        dr["AtypeId"] = VchServiceUtils_BillAtypeId.DF_STGoods;
                    }
                    else
                        dr["AtypeId"] = VchServiceUtils_BillAtypeId.DF_Goods;
                    dr["BtypeId"] = SaveBillDetail_GetValue("btypeid", objSetValue, Bill, "");
                    dr["BranchId"] = branchid;
                    dr["EtypeId"] = Bill.GetValue<string>("etypeid", "");
                    dr["KtypeId"] = ktypeid;
                    dr["PtypeId"] = griddata["typeid"].ToString();
                    dr["Qty"] = qty;
                    dr["JcQty"] = jcqty;
                    dr["Discount"] = discount;
                    dr["DiscountPrice"] = NumberUtils.Round(griddata.GetValue<decimal>("discountprice", 0), ConfigNum.Pub_Price) == 0 && qty != 0 ? NumberUtils.Round(griddata1.GetValue<decimal>("bargaintotal") / qty, ConfigNum.Pub_Price) : NumberUtils.Round(griddata.GetValue<decimal>("discountprice", 0), ConfigNum.Pub_Price);
                    dr["CostPrice"] = NumberUtils.Round(griddata.GetValue<decimal>("costprice", 0), ConfigNum.Pub_Price);
                    // Vchtypes 34, 252 and 180 take the cost total from bargaintotal. Vchtype 126
                    // replaces both cost fields further down.
                    dr["CostTotal"] = (_VchType == "34" ||
                                        _VchType == "252" || _VchType == "180") ?
                                            NumberUtils.Round(griddata1.GetValue<decimal>("bargaintotal", 0), ConfigNum.Pub_Total) :
                                            NumberUtils.Round(griddata1.GetValue<decimal>("costtotal", 0), ConfigNum.Pub_Total);

                    dr["Retailprice"] = NumberUtils.Round(griddata.GetValue<decimal>("retailprice"), ConfigNum.Pub_Price);

                    dr["Price"] = price;
                    // Vchtype 57 takes the goods line's total instead of the colour entry's, so
                    // each colour row of a multi-colour line carries the full line total.
                    if (_VchType == "57")
                    {
                        dr["Total"] = NumberUtils.Round(griddata.GetValue<decimal>("total", 0), ConfigNum.Pub_Total);
                    }
                    else
                    {
                        dr["Total"] = NumberUtils.Round(griddata1.GetValue<decimal>("total", 0), ConfigNum.Pub_Total);
                    }
                    dr["TaxPrice"] = NumberUtils.Round(griddata.GetValue<decimal>("taxprice", 0), ConfigNum.Pub_Price) == 0 && qty != 0 ? NumberUtils.Round(griddata1.GetValue<decimal>("tax_total") / qty, ConfigNum.Pub_Price) : NumberUtils.Round(griddata.GetValue<decimal>("taxprice", 0), ConfigNum.Pub_Price);
                    dr["TaxTotal"] = NumberUtils.Round(griddata1.GetValue<decimal>("taxtotal", 0), ConfigNum.Pub_Total);
                    dr["Date"] = Bill.ContainsKey("date") && VchServiceUtils_BillCheck.CheckIsDate(Bill["date"]) ? AppUtils.DateToStr(Bill.GetValue<string>("date")) : AppUtils.DateToStr(DateTime.Today);
                    dr["Usedtype"] = SaveBillDetail_GetValue("usedtype", objSetValue, Bill, 1);
                    dr["Period"] = griddata.GetValue<int>("period", 0);
                    dr["Tax_total"] = NumberUtils.Round(griddata1.GetValue<decimal>("tax_total", 0), ConfigNum.Pub_Total);
                    dr["Tax"] = NumberUtils.Round(griddata.GetValue<decimal>("tax", 0), ConfigNum.Pub_Tax);
                    // For 34 and 180, CostMode is 4 when the rounded bargain total is 0 and
                    // otherwise follows the line. For 126, it is 4 when the colour total is 0 and
                    // 0 otherwise, and cost comes from the total: total 30 and qty 4 give a
                    // CostPrice of 7.5, while qty 0 gives 0.
                    if (_VchType == "34" || _VchType == "180")
                    {
                        dr["CostMode"] = (NumberUtils.Round(griddata1.GetValue<decimal>("bargaintotal", 0), ConfigNum.Pub_Total) == 0) ? 4 : griddata.GetValue<int>("costmode", 0);
                    }
                    else if (_VchType == "126")
                    {
                        decimal total = griddata1.GetValue<decimal>("total", 0);
                        decimal qty1 = griddata1.GetValue<decimal>("qty", 0);
                        if (total == 0)
                            dr["CostMode"] = 4;
                        else
                            dr["CostMode"] = 0;
                        dr["CostTotal"] = total;
                        dr["CostPrice"] = qty1 == 0 ? 0 : Math.Round(total / qty1, ConfigNum.Pub_Price);
                    }
                    else
                    {
                        dr["CostMode"] = griddata.GetValue<int>("costmode", 0);
                    }
                    dr["Unit"] = 0;
                    dr["WLDZGroup"] = 0;
                    dr["PDetail"] = 0;
                    dr["Dtypeid"] = Bill.GetValue<string>("dtypeid", "");
                    dr["InvoiceTag"] = 0;
                    dr["InvoiceTotal"] = 0;
                    dr["ZdDiscount"] = 0;
                    dr["ZdDiscountPrice"] = 0;
                    dr["Colorid"] = colorid;
                    dr["BargainTotal"] = NumberUtils.Round(griddata1.GetValue<decimal>("bargaintotal", 0), ConfigNum.Pub_Total);
                    // DiscountTotal copies the value just stored in BargainTotal; the column name
                    // lookup falls back to a case-insensitive match.
                    dr["DiscountTotal"] = dr["bargaintotal"];

                    dr["VipCardID"] = griddata.GetValue<int>("vipcardid", 0);
                    dr["VipDiscount"] = NumberUtils.Round(griddata.GetValue<decimal>("vipdiscount", 0), ConfigNum.Pub_Discount);
                    // A row is marked as supply only when a positive supply operation id exists
                    // and the line's opid, defaulting to the configured opid, equals it.
                    dr["IfSupply"] = supplyOpID > 0 && griddata.GetValue<int>("opid", opid) == supplyOpID ? 1 : 0;
                    dr["Convert"] = NumberUtils.Round(griddata1.GetValue<decimal>("convert", 0), ConfigNum.Pub_Total);
                    dr["JoinCostPrice"] = NumberUtils.Round(griddata.GetValue<decimal>("joincostprice", 0), ConfigNum.Pub_Price);
                    dr["JoinCostTotal"] = NumberUtils.Round(griddata1.GetValue<decimal>("joincosttotal", 0), ConfigNum.Pub_Total);
                    dr["MarketDiscount"] = NumberUtils.Round(griddata.GetValue<decimal>("marketdiscount", 0), ConfigNum.Pub_Discount);
                    dr["MarketDiscount1"] = NumberUtils.Round(griddata.GetValue<decimal>("marketdiscount", 0), ConfigNum.Pub_Discount);
                    dr["SaleMoney"] = saleMoney;

                    dr["PackCode"] = griddata1.GetValue<string>("packid", "");
                    dr["PackRate"] = 0;
                    dr["PackQty"] = griddata1.GetValue<decimal>("packqty", 0);
                    dr["ForeignDlyOrder"] = 0;
                    dr["Comment"] = griddata.GetValue<string>("comment", "");
                    dr["SiteId"] = 0;
                    dr["RowOrder"] = griddata.GetValue<int>("roworder", 0);
                    dr["SaleMode"] = 0;

                    dr["CustValue1"] = "";
                    dr["CustValue2"] = "";
                    dr["CustValue3"] = "";
                    dr["CustValue4"] = "";
                    dr["CustValue5"] = "";
                    dr["CustValue6"] = "";
                    // Vchtypes 251 and 252 take the operation from the bill header. Others take it
                    // from each goods line, and both fall back to the configured default.
                    dr["OpID"] = (_VchType == "252" || _VchType == "251") ? Bill.GetValue<int>("opid", opid) : griddata.GetValue<int>("opid", opid);
                    dr["PHRows"] = phrows;
                    // A rate other than 1 is used only when the bill uses double units and the
                    // line is marked singleunit; then ptype's unitrate1 applies, with 1 passed as
                    // its default.
                    dr["UnitRate"] = (dslunit && griddata.GetValue<bool>("singleunit")) ? objct.GetValue<decimal>("unitrate1", 1) : 1;
                    dr["SingleUnit"] = (dslunit && griddata.GetValue<bool>("singleunit")) ? 1 : 0;
                    dr["Tax_price"] = NumberUtils.Round(griddata.GetValue<decimal>("tax_price", 0), ConfigNum.Pub_Price) == 0 && qty != 0 ? NumberUtils.Round(griddata1.GetValue<decimal>("tax_total") / qty, ConfigNum.Pub_Price) : NumberUtils.Round(griddata.GetValue<decimal>("tax_price", 0), ConfigNum.Pub_Price);

                    dr["OrdDlyorder"] = griddata.GetValue<int>("orddlyorder", 0);
                    dr["NtfDlyOrder"] = griddata.GetValue<int>("ntfdlyorder", 0);
                    dr["OrdVchcode"] = griddata.GetValue<ulong>("ordvchcode", 0);
                    dr["NtfVchcode"] = griddata.GetValue<ulong>("ntfvchcode", 0);

                    dr["DUQty"] = NumberUtils.Round(griddata1.GetValue<decimal>("aulqty", 0), ConfigNum.Pub_Qty);

                    // Size entries with a missing or negative sizeid, or with a zero qty, are
                    // skipped, so they get neither a detail row nor unique-code rows.
                    foreach (Hashtable sizedata in (IList)griddata1[VchServiceUtils_CSDataField.DF_SizeQty])
                    {
                        if (sizedata.GetValue<int>("sizeid", -1) < 0)
                            continue;
                        if (sizedata.GetValue<decimal>("qty") == 0)
                        {
                            continue;
                        }

                        DataRow dr1 = _tvpBillDataDetail.NewRow();
                        dr1["DlyOrder"] = 0;
                        dr1["Draft"] = opState == VchServiceUtils_OperateBill.VchOpenType.Accept ? 4 : 1;
                        dr1["SizeID"] = sizedata.GetValue<int>("sizeid");
                        dr1["ColorID"] = colorid;
                        dr1["Qty"] = NumberUtils.Round(sizedata.GetValue<decimal>("qty"), ConfigNum.Pub_Qty);
                        dr1["JcQty"] = NumberUtils.Round(sizedata.GetValue<decimal>("jcqty", 0), ConfigNum.Pub_Qty);
                        dr1["Total"] = NumberUtils.Round(sizedata.GetValue<decimal>("total"), ConfigNum.Pub_Total);
                        dr1["TaxTotal"] = NumberUtils.Round(sizedata.GetValue<decimal>("taxtotal"), ConfigNum.Pub_Total);
                        dr1["Tax_Total"] = NumberUtils.Round(sizedata.GetValue<decimal>("tax_total"), ConfigNum.Pub_Total);
                        dr1["BargainTotal"] = NumberUtils.Round(sizedata.GetValue<decimal>("bargaintotal"), ConfigNum.Pub_Total);
                        dr1["Convert"] = NumberUtils.Round(sizedata.GetValue<decimal>("convert"), ConfigNum.Pub_Total);
                        dr1["DiscountTotal"] = NumberUtils.Round(sizedata.GetValue<decimal>("bargaintotal"), ConfigNum.Pub_Total);
                        // For vchtype 126, the size row's cost total comes from the size total,
                        // matching the colour-level change above.
                        if (_VchType == "126")
                        {
                            dr1["CostTotal"] = NumberUtils.Round(sizedata.GetValue<decimal>("total", 0), ConfigNum.Pub_Total);
                        }
                        else
                        {
                            dr1["CostTotal"] = NumberUtils.Round(sizedata.GetValue<decimal>("costtotal", 0), ConfigNum.Pub_Total);
                        }
                        decimal tax_Total = NumberUtils.Round(sizedata.GetValue<decimal>("tax_total", 0), ConfigNum.Pub_Total);
                        // Applies the same market-discount formula to the size entry's taxed
                        // total, using the goods line's discount.
                        decimal saleMoney1 = tax_Total - NumberUtils.Round((tax_Total * marketdiscount / 100), ConfigNum.Pub_Total);
                        dr1["SaleMoney"] = saleMoney1;

                        dr1["JoinCostTotal"] = 0;
                        // Usedtype is "2" under hasCarReport and "1" otherwise, independent of the
                        // usedtype given to the goods row.
                        dr1["Usedtype"] = (hasCarReport ? "2" : "1");
                        dr1["PHRows"] = phrows;
                        dr1["Vchcode"] = vchcode;
                        dr1["OrdDlyorder"] = sizedata.GetValue<int>("orddlyorder", 0);
                        dr["OrdDlyorder"] = sizedata.GetValue<int>("orddlyorder", 0);
                        dr1["NtfDlyOrder"] = griddata.GetValue<int>("ntfdlyorder", 0);
                        dr1["GoodsNumber"] = griddata.GetValue<string>("goodsnumber", "");
                        dr1["ProduceDate"] = griddata.GetValue<string>("producedate", "");
                        dr1["ValidDate"] = griddata.GetValue<string>("validdate", "");
                        dr1["NumberOrder"] = griddata.GetValue<string>("numberorder", "0");
                        dr1["Vchtype"] = _VchType;
                        dr1["DUQty"] = 0;
                        // The size entry's secondary-unit quantity is taken from the first entry
                        // in DF_AulSizeQty with the same sizeid and a non-zero aulqty. With no
                        // match it stays 0.
                        if (griddata1.ContainsKey(VchServiceUtils_CSDataField.DF_AulSizeQty) && griddata1[VchServiceUtils_CSDataField.DF_AulSizeQty] != null)
                        {
                            foreach (Hashtable aulsizedata in (IList)griddata1[VchServiceUtils_CSDataField.DF_AulSizeQty])
                            {
                                if (aulsizedata.GetValue<int>("sizeid", -1) < 0)
                                    continue;
                                if (aulsizedata.GetValue<decimal>("aulqty") == 0)
                                {
                                    continue;
                                }
                                if (aulsizedata.GetValue<int>("sizeid") == sizedata.GetValue<int>("sizeid"))
                                {
                                    dr1["DUQty"] = aulsizedata.GetValue<decimal>("aulqty", 0);
                                    break;
                                }
                            }
                        }
                        _tvpBillDataDetail.Rows.Add(dr1);

                        #region 约处理
                        // These vchtypes skip unique codes. The continue comes after the detail
                        // row is added, so their size rows are still written.
                        if (_VchType == "34" ||
                            _VchType == "6" ||
                        _VchType == "180" ||
                        _VchType == "181" ||
                        _VchType == "70"
                        )
                            continue;
                        // A size entry without a code list adds no unique-code rows. foreach casts
                        // each item to string, so an item of any other type throws.
                        IList UniqueCodes = sizedata.GetValue<IList>(VchServiceUtils_CSDataField.DF_UniqueCode);
                        if (UniqueCodes == null)
                            continue;
                        foreach (string code in UniqueCodes)
                        {
                            // Empty codes are skipped, and duplicates are not filtered. Each
                            // non-empty code gets a row carrying the colour row's price and
                            // discount plus the same tax-price fallback used for the goods row.
                            if (!string.IsNullOrEmpty(code))
                            {
                                DataRow dr2 = _tvpPtypeUniqueCode.NewRow();
                                dr2["VchCode"] = vchcode;
                                dr2["PtypeID"] = griddata.GetValue<string>("typeid");
                                dr2["ColorID"] = colorid;
                                dr2["SizeID"] = sizedata.GetValue<int>("sizeid");
                                dr2["UniqueCode"] = code;
                                dr2["dlyorder"] = 0;
                                dr2["TracePrice"] = price;
                                dr2["TraceDisCount"] = discount;
                                dr2["Tax"] = NumberUtils.Round(griddata.GetValue<decimal>("tax", 0), ConfigNum.Pub_Tax);
                                dr2["TaxPrice"] = NumberUtils.Round(griddata.GetValue<decimal>("taxprice", 0), ConfigNum.Pub_Price) == 0 && qty != 0 ? NumberUtils.Round(griddata1.GetValue<decimal>("tax_total") / qty, ConfigNum.Pub_Price) : NumberUtils.Round(griddata.GetValue<decimal>("taxprice", 0), ConfigNum.Pub_Price);

                                _tvpPtypeUniqueCode.Rows.Add(dr2);
                            }
                        }
                        #endregion
                    }

                    // custvalue1 to custvalue6 are copied only when the goods line has the key,
                    // and empty or null values are stored as empty text. This happens after the
                    // size loop, just before the row is added.
                    for (int k = 1; k <= 6; ++k)
                    {
                        if (!griddata.ContainsKey("custvalue" + k.ToString()))
                            continue;
                        string custvalue = griddata.GetValue<string>("custvalue" + k.ToString());
                        dr["custvalue" + k.ToString()] = string.IsNullOrEmpty(custvalue) ? "" : custvalue;
                    }
                    // The row already holds its PHRows value, so the increment only affects the
                    // next colour entry.
                    phrows += 1;
                    _tvpBillData.Rows.Add(dr);
                }
                #endregion
            }
        }
        #endregion
        #region 话单tvpMoneyBillA表填充
        /// <summary>
        /// Passes a null objSetValue, so the branch and ids are resolved from the bill alone.
        /// </summary>
        protected virtual void Get_DlyA(ulong vchcode, Hashtable Bill, VchServiceUtils_OperateBill.VchOpenType opState)
        {
            Get_DlyAEx(vchcode, Bill, null, opState);
        }
        /// <summary>
        /// Collects payment entries into a list in a fixed order, each only when its amount is
        /// non-zero, and then writes one row per entry. Rows without a usedtype get 2, and only the
        /// VIP entry carries a card id.
        /// </summary>
        protected virtual void Get_DlyAEx(ulong vchcode, Hashtable Bill, Hashtable objSetValue, VchServiceUtils_OperateBill.VchOpenType opState)
        {
            if (_tvpMoneyBillA == null)
                _tvpMoneyBillA = Create_tvpMoneyBillA();

            // Row order follows the order of the checks: preferential2, cash, bank, ticket, VIP
            // balance, advance account, WeChat, Alipay and the whole-bill discount.
            List<Hashtable> atypes = new List<Hashtable>();
            Hashtable atype;

            //优惠
            if (Bill.GetValue<decimal>("preferential2", 0) != 0)
            {
                // A discount entry uses DF_YOUHUI with usedtype 3 and pay type 18.
                atype = new Hashtable();
                atype.Add("typeid", VchServiceUtils_BillAtypeId.DF_YOUHUI);
                atype.Add("total", Bill.GetValue<decimal>("preferential2", 0));
                atype.Add("usedtype", 3);
                atype.Add("msg", "优惠");
                atype.Add("paytypeid", 18);
                atypes.Add(atype);
            }

            if (Bill.GetValue<decimal>("cashtotal", 0) != 0)
            {
                // Cash uses the bill's cashatypeid with pay type 0. Without a usedtype it is
                // written with 2.
                atype = new Hashtable();
                atype.Add("typeid", Bill.GetValue<string>("cashatypeid"));
                atype.Add("total", Bill.GetValue<decimal>("cashtotal"));
                atype.Add("msg", "现金");
                atype.Add("paytypeid", 0);
                atypes.Add(atype);
            }


            if (Bill.GetValue<decimal>("banktotal", 0) != 0)
            {
                // Bank payment uses bankatypeid with pay type 1.
                atype = new Hashtable();
                atype.Add("typeid", Bill.GetValue<string>("bankatypeid"));
                atype.Add("total", Bill.GetValue<decimal>("banktotal"));
                atype.Add("msg", "账户");
                atype.Add("paytypeid", 1);
                atypes.Add(atype);

            }


            if (Bill.GetValue<decimal>("ticket", 0) != 0)
            {
                // A voucher payment uses the fixed DF_Ticket account with pay type 3.
                atype = new Hashtable();
                atype.Add("typeid", VchServiceUtils_BillAtypeId.DF_Ticket);
                atype.Add("total", Bill.GetValue<decimal>("ticket"));
                atype.Add("msg", "代金券");
                atype.Add("paytypeid", 3);
                atypes.Add(atype);
            }

            // Stored-value payment needs both a non-zero card id and a non-zero amount. The card
            // id goes to VipCardID, while every other row gets 0.
            if (Bill.GetValue<int>("vipcardid", 0) != 0 && Bill.GetValue<decimal>("vippaytotal", 0) != 0)
            {
                atype = new Hashtable();
                atype.Add("typeid", VchServiceUtils_BillAtypeId.DF_VIPSAVING);
                atype.Add("total", Bill.GetValue<decimal>("vippaytotal"));
                atype.Add("cardid", Bill.GetValue<int>("vipcardid"));
                atype.Add("msg", "储值支付金额");
                atype.Add("paytypeid", 2);
                atypes.Add(atype);
            }

            // The advance account depends on the vchtype. An empty result, or a yutotal of 0, adds
            // no entry.
            string ysyftype = VchServiceUtils_VchSet.GetVch_YSYFAtype(_VchType);
            if (!string.IsNullOrEmpty(ysyftype) && Bill.GetValue<decimal>("yutotal", 0) != 0)
            {
                atype = new Hashtable();
                atype.Add("typeid", ysyftype);
                atype.Add("total", Bill.GetValue<decimal>("yutotal"));
                atype.Add("msg", ysyftype == "0000200888" ? "预收账款" : "预付账款");
                // Pay type -1 marks the advance-account entry.
                atype.Add("paytypeid", -1);
                atypes.Add(atype);
            }
            //************非零售 微信支付*************************
            if (!string.IsNullOrEmpty(Bill.GetValue<string>("weixinatypeid", ""))
                                    && Bill.GetValue<decimal>("weixintotal", 0) != 0)
            {
                // Non-retail WeChat payment needs both an account id and a non-zero amount, and it
                // is written with pay type 4.
                string weixintypeid = Bill.GetValue<string>("weixinatypeid");
                atype = new Hashtable();
                atype.Add("typeid", weixintypeid);
                atype.Add("total", Bill.GetValue<decimal>("weixintotal"));
                atype.Add("msg", "微信支付");
                atype.Add("paytypeid", 4);
                atypes.Add(atype);

            }
            //************非零售 微信支付*************************
            //************非零售 支付宝支付*************************
            if (!string.IsNullOrEmpty(Bill.GetValue<string>("alipayatypeid", ""))
                                    && Bill.GetValue<decimal>("alipaytotal", 0) != 0)
            {
                // Non-retail Alipay payment needs both an account id and a non-zero amount, and it
                // is written with pay type 5.
                string alipaytypeid = Bill.GetValue<string>("alipayatypeid");
                atype = new Hashtable();
                atype.Add("typeid", alipaytypeid);
                atype.Add("total", Bill.GetValue<decimal>("alipaytotal"));
                atype.Add("msg", "支付宝支付");
                atype.Add("paytypeid", 5);
                atypes.Add(atype);

            }
            //************非零售 支付宝支付*************************
            if (Bill.GetValue<string>("ischangediscount", "1") == "0" && Bill.GetValue<decimal>("preferential", 0) != 0)
            {
                // Added only when ischangediscount is "0" (its default is "1") and preferential is
                // non-zero. Together with preferential2, a bill can get two DF_YOUHUI rows.
                atype = new Hashtable();
                atype.Add("typeid", VchServiceUtils_BillAtypeId.DF_YOUHUI);
                atype.Add("total", Bill.GetValue<decimal>("preferential", 0));
                atype.Add("usedtype", 3);
                atype.Add("msg", "整单折让优惠");
                atype.Add("paytypeid", 18);
                atypes.Add(atype);
            }

            // The branch is resolved once, and every payment row of the bill shares it.
            string curBranchId = SaveBillDetail_Atype_GetBranchID(Bill, objSetValue, _VchType, _DBHelper);
            foreach (Hashtable data in atypes)
            {
                DataRow dr = _tvpMoneyBillA.NewRow();
                dr["BillType"] = 0;
                dr["VchType"] = _VchType;
                dr["VchCode"] = vchcode;
                dr["Draft"] = opState == VchServiceUtils_OperateBill.VchOpenType.Accept ? 4 : 1;
                dr["AtypeId"] = data.GetValue<string>("typeid");
                dr["BtypeId"] = SaveBillDetail_GetValue("btypeid", objSetValue, Bill, "");
                dr["BranchId"] = curBranchId;
                dr["EtypeId"] = SaveBillDetail_GetValue("etypeid", objSetValue, Bill, "");
                // Vchtypes 222, 225, 226 and 234 use the second warehouse. This set is wider than
                // the 222 and 234 set used for the goods rows.
                if (_VchType == "222" || _VchType == "225" ||
                    _VchType == "226" || _VchType == "234")
                {
                    dr["KtypeId"] = SaveBillDetail_GetValue("ktypeid2", objSetValue, Bill, "");
                }
                else
                {
                    dr["KtypeId"] = SaveBillDetail_GetValue("ktypeid", objSetValue, Bill, "");
                }
                // Payment totals are written as collected, without rounding; the carriage amounts,
                // by contrast, are rounded with Pub_Total.
                dr["Total"] = data.GetValue<decimal>("total");
                dr["Date"] = Bill.ContainsKey("date") && VchServiceUtils_BillCheck.CheckIsDate(Bill["date"]) ? AppUtils.DateToStr(Bill.GetValue<string>("date")) : AppUtils.DateToStr(DateTime.Today);
                dr["Period"] = 0;
                dr["UsedType"] = data.GetValue<int>("usedtype", 2);
                dr["Comment"] = "";
                dr["WLDZGroup"] = 0;
                dr["DlyOrder"] = 0;
                // Unlike the header, no default is passed for dtypeid here.
                dr["Dtypeid"] = Bill.GetValue<string>("dtypeid");

                dr["InvoiceTag"] = 0;
                dr["InvoiceTotal"] = 0;
                dr["RedOld"] = "F";
                dr["RedWord"] = "F";
                dr["VipCardID"] = data.GetValue<int>("cardid", 0);
                // The pay type code is stored as text in the string PayTypeId column; entries
                // without one get 0.
                dr["PayTypeId"] = data.GetValue<int>("paytypeid", 0);
                _tvpMoneyBillA.Rows.Add(dr);
            }
        }
        #endregion
    }
}

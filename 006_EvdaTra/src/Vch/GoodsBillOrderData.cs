/*
 * Turns an order bill, given as a Hashtable of keyed values with nested "details", colour and size
 * lists, into three DataTables: one header row, one row per colour of each goods line, and one row
 * per size with a nonzero quantity under each colour. The constructor copies the operator context
 * into inherited members and then calls Init. Init works out whether the bill is new, edited or
 * changed, chooses the voucher code, and fills the header table before the two detail tables,
 * passing the same code and state to both. The tables are created on first use and rows are
 * appended to them. The finished tables and the bill, whose vchcode entry has been rewritten with
 * the chosen code, are handed out through the overriding properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using EvdaTra.Common;
using EvdaTra.DB;

namespace EvdaTra.Vch
{
    /// <summary>
    /// 订单
    /// </summary>
    public class GoodsBillOrderData : IBillDataTool
    {
        /// <summary>
        /// The caller's bill Hashtable, stored at the end of Init after its "vchcode" entry has
        /// been set to the code used in every row; _Bll returns it.
        /// </summary>
        protected Hashtable _bill;
        /// <summary>
        /// Header table; Get_DlyNdxOrder adds one row per call, and Init calls it once.
        /// </summary>
        protected DataTable _tvpDlyNdxOrder;
        /// <summary>
        /// Goods table with one row per colour entry of each goods line, numbered through PHRows.
        /// </summary>
        protected DataTable _tvpBakDlyOrder;
        /// <summary>
        /// Size table with one row per size whose rounded quantity is nonzero; each row points back
        /// to its colour row through the shared PHRows and ColorID values.
        /// </summary>
        protected DataTable _tvpBakDlyOrderDetail;
        /// <summary>
        /// The bill's "vchtype" text. It is written into the VchType/Vchtype columns and passed to
        /// int.Parse in Get_OrderDetail, so a bill whose vchtype is not a whole number fails there
        /// with an exception.
        /// </summary>
        protected string _VchType;
        protected IDBHelper _DBHelper;

        #region 属性
        /// <summary>
        /// These properties return the same table and Hashtable instances the builders filled, so a
        /// caller that changes them changes what later reads of the properties see.
        /// </summary>
        public override Hashtable _Bll { get { return _bill; } }
        public override DataTable tvpDlyNdxOrder { get { return _tvpDlyNdxOrder; } }
        public override DataTable tvpBakDlyOrder { get { return _tvpBakDlyOrder; } }
        public override DataTable tvpBakDlyOrderDetail { get { return _tvpBakDlyOrderDetail; } }
        #endregion

        /// <summary>
        /// The context members are set before Init because the builders read UserID (default
        /// InputNo), IsJmOperator and ShopName (summary text) and ConfigNum (rounding precisions).
        /// </summary>
        public GoodsBillOrderData(Hashtable Bill, string in_strUserID, bool in_bJmOperator, string in_strShopName, IDBHelper dbhelper, Config in_config)
        {
            this.UserID = in_strUserID;
            this.IsJmOperator = in_bJmOperator;
            this.ShopName = in_strShopName;
            this.ConfigNum = in_config;
            Init(Bill, dbhelper);
        }

        private void Init(Hashtable Bill, IDBHelper dbhelper)
        {
            // A null bill is rejected before anything is built, so no partial tables are left
            // behind.
            if (Bill == null) throw new Exception("单据数据为空！");
            _DBHelper = dbhelper;
            _VchType = Bill.GetValue<string>("vchtype");

            // The open state decides the voucher code source, the IfAudit value, the copied
            // quantities and whether DlyOrder values are carried into the detail rows.
            VchServiceUtils_OperateBill.VchOpenType opState = VchServiceUtils_OperateBill.VchOpenType.New;
            // A missing vchcode key or a vchcode of 0 means a new order. Otherwise ifaudit 2 means
            // Edit, and anything else means Change.
            if (!Bill.ContainsKey("vchcode") || Bill.GetValue<ulong>("vchcode") == 0) opState = VchServiceUtils_OperateBill.VchOpenType.New;
            else if (Bill.ContainsKey("ifaudit") && Bill.GetValue<int>("ifaudit") == 2) opState = VchServiceUtils_OperateBill.VchOpenType.Edit;
            else opState = VchServiceUtils_OperateBill.VchOpenType.Change;

            // New bills take their code from "sessionid" (0 when absent); Edit and Change reuse
            // the existing "vchcode". For example, a new bill with sessionid 123 yields 123 in
            // every Vchcode column.
            ulong vchcode = opState == VchServiceUtils_OperateBill.VchOpenType.New ? Bill.GetValue<ulong>("sessionid", 0) : Bill.GetValue<ulong>("vchcode");

            // Both builders get the same code and state, so header, goods and size rows all carry
            // one voucher code.
            Get_DlyNdxOrder(vchcode, opState, Bill);
            Get_OrderDetail(vchcode, Bill, opState);
            // The code is written back only after both builders have run. A new bill therefore
            // leaves Init with its session id stored as vchcode, and callers read it from _Bll.
            Bill["vchcode"] = vchcode;
            _bill = Bill;
        }

        /// <summary>
        /// Builds the header schema. Get_DlyNdxOrder assigns values by these column names, and an
        /// unknown name makes the DataRow indexer throw, so a renamed column here must be renamed
        /// there too. Most amounts and ids are held as strings.
        /// </summary>
        protected DataTable Create_tvpDlyNdxOrder()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("BillType", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Vchcode", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Date", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Number", typeof(string)));
            dataTable.Columns.Add(new DataColumn("VchType", typeof(int)));
            dataTable.Columns.Add(new DataColumn("BtypeId", typeof(string)));
            dataTable.Columns.Add(new DataColumn("BranchId", typeof(string)));
            dataTable.Columns.Add(new DataColumn("BranchId2", typeof(string)));
            dataTable.Columns.Add(new DataColumn("EtypeId", typeof(string)));
            dataTable.Columns.Add(new DataColumn("KtypeId", typeof(string)));
            dataTable.Columns.Add(new DataColumn("KtypeId2", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Dtypeid", typeof(string)));
            dataTable.Columns.Add(new DataColumn("IfCheck", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Checke", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Period", typeof(Int16)));
            dataTable.Columns.Add(new DataColumn("Account", typeof(string)));
            dataTable.Columns.Add(new DataColumn("InputNo", typeof(string)));
            dataTable.Columns.Add(new DataColumn("ToDate", typeof(string)));
            dataTable.Columns.Add(new DataColumn("IsOver", typeof(string)));
            dataTable.Columns.Add(new DataColumn("TransferNumber", typeof(int)));
            dataTable.Columns.Add(new DataColumn("UserOver", typeof(int)));
            dataTable.Columns.Add(new DataColumn("VipCardID", typeof(int)));
            dataTable.Columns.Add(new DataColumn("VipDiscount", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CardNo", typeof(string)));
            dataTable.Columns.Add(new DataColumn("ForeignVchcode", typeof(string)));
            dataTable.Columns.Add(new DataColumn("SiteId", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Summary", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Comment", typeof(string)));
            dataTable.Columns.Add(new DataColumn("IfAudit", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Xw_Vsf1", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Xw_Vsf2", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Xw_Vsf3", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Xw_Vsf4", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Xw_Vsf5", typeof(string)));
            dataTable.Columns.Add(new DataColumn("PHID", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Subscription", typeof(string)));
            dataTable.Columns.Add(new DataColumn("BranchId3", typeof(string)));
            dataTable.Columns.Add(new DataColumn("PosUpLoad", typeof(bool)));
            dataTable.Columns.Add(new DataColumn("Qty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("ToQty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("NtfQty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("BackQty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("TypeItem", typeof(Int16)));
            dataTable.Columns.Add(new DataColumn("SourceVchType", typeof(int)));
            dataTable.Columns.Add(new DataColumn("BillSource", typeof(string)));
            dataTable.Columns.Add(new DataColumn("OgnVchCode", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Transit", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Address", typeof(string)));
            dataTable.Columns.Add(new DataColumn("LinkMan", typeof(string)));
            dataTable.Columns.Add(new DataColumn("LinkTel", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CreateDate", typeof(DateTime)));

            return dataTable;
        }

        /// <summary>
        /// Builds the per-colour goods schema. DataTable column lookup ignores case when there is
        /// no exact match, which is why assignments such as "VipCardId", "RetailPrice", "ColorId"
        /// and "custvalue1" still reach the columns declared here with other casing.
        /// </summary>
        protected DataTable Create_tvpBakDlyOrder()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("BillType", typeof(int)));
            dataTable.Columns.Add(new DataColumn("DlyOrder", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Vchcode", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Vchtype", typeof(int)));
            dataTable.Columns.Add(new DataColumn("BranchId", typeof(string)));
            dataTable.Columns.Add(new DataColumn("AtypeId", typeof(string)));
            dataTable.Columns.Add(new DataColumn("BtypeId", typeof(string)));
            dataTable.Columns.Add(new DataColumn("EtypeId", typeof(string)));
            dataTable.Columns.Add(new DataColumn("KtypeId", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Dtypeid", typeof(string)));
            dataTable.Columns.Add(new DataColumn("PtypeId", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Qty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Discount", typeof(string)));
            dataTable.Columns.Add(new DataColumn("DiscountPrice", typeof(string)));
            dataTable.Columns.Add(new DataColumn("VipCardID", typeof(int)));
            dataTable.Columns.Add(new DataColumn("VipDiscount", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CostPrice", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CostTotal", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Retailprice", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Price", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Total", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Date", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Period", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Tax", typeof(string)));
            dataTable.Columns.Add(new DataColumn("TaxPrice", typeof(string)));
            dataTable.Columns.Add(new DataColumn("TaxTotal", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Tax_total", typeof(string)));
            dataTable.Columns.Add(new DataColumn("DiscountTotal", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CostMode", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Unit", typeof(int)));
            dataTable.Columns.Add(new DataColumn("ToQty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("IsOver", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Colorid", typeof(int)));
            dataTable.Columns.Add(new DataColumn("IfSupply", typeof(bool)));
            dataTable.Columns.Add(new DataColumn("Convert", typeof(string)));
            dataTable.Columns.Add(new DataColumn("BargainTotal", typeof(string)));
            dataTable.Columns.Add(new DataColumn("SaleTrait", typeof(string)));
            dataTable.Columns.Add(new DataColumn("PackCode", typeof(string)));
            dataTable.Columns.Add(new DataColumn("PackRate", typeof(string)));
            dataTable.Columns.Add(new DataColumn("PackQty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Comment", typeof(string)));
            dataTable.Columns.Add(new DataColumn("RowOrderNew", typeof(int)));
            dataTable.Columns.Add(new DataColumn("RowOrder", typeof(int)));
            dataTable.Columns.Add(new DataColumn("CustValue1", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CustValue2", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CustValue3", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CustValue4", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CustValue5", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CustValue6", typeof(string)));
            dataTable.Columns.Add(new DataColumn("OpID", typeof(int)));
            dataTable.Columns.Add(new DataColumn("UnitRate", typeof(string)));
            dataTable.Columns.Add(new DataColumn("SingleUnit", typeof(int)));
            dataTable.Columns.Add(new DataColumn("PHRows", typeof(int)));
            dataTable.Columns.Add(new DataColumn("NtfQty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("BackQty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Tax_Price", typeof(string)));
            dataTable.Columns.Add(new DataColumn("DUQty", typeof(string)));

            return dataTable;
        }

        /// <summary>
        /// Builds the per-size schema. Its PHRows and ColorID columns are what tie each size row to
        /// the goods row built in the same loop pass.
        /// </summary>
        protected DataTable Create_tvpBakDlyOrderDetail()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("DlyOrder", typeof(int)));
            dataTable.Columns.Add(new DataColumn("VchCode", typeof(string)));
            dataTable.Columns.Add(new DataColumn("SizeID", typeof(int)));
            dataTable.Columns.Add(new DataColumn("ColorID", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Qty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("ToQty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CostTotal", typeof(string)));
            dataTable.Columns.Add(new DataColumn("DiscountTotal", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Convert", typeof(string)));
            dataTable.Columns.Add(new DataColumn("BargainTotal", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Tax_Total", typeof(string)));
            dataTable.Columns.Add(new DataColumn("TaxTotal", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Total", typeof(string)));
            dataTable.Columns.Add(new DataColumn("PHRows", typeof(int)));
            dataTable.Columns.Add(new DataColumn("NtfQty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("BackQty", typeof(string)));
            dataTable.Columns.Add(new DataColumn("DUQty", typeof(string)));
            return dataTable;
        }

        /// <summary>
        /// 订单
        /// </summary>
        protected virtual void Get_DlyNdxOrder(ulong vchcode, VchServiceUtils_OperateBill.VchOpenType opState, Hashtable Bill)
        {
            // An empty summary is filled in from VchServiceUtils.GetComment only when system
            // option 33 reports 1. A summary that is already given is left as it is.
            if (Bill.GetValue<string>("summary") == "" && AppUtils.CheckSysCon(33, 0, _DBHelper) == 1)
            {
                Bill["summary"] = VchServiceUtils.GetComment(Bill, IsJmOperator, ShopName, _DBHelper, ConfigNum);
            }
            // The table is created only on the first call, so a repeated call would add a second
            // header row to the same table.
            if (_tvpDlyNdxOrder == null) _tvpDlyNdxOrder = Create_tvpDlyNdxOrder();
            DataRow dr = _tvpDlyNdxOrder.NewRow();
            dr["BillType"] = 0;
            dr["Vchcode"] = vchcode;
            // A "date" entry that is missing or fails CheckIsDate falls back to today's date,
            // formatted by the same DateToStr as a valid date.
            dr["Date"] = Bill.ContainsKey("date") && VchServiceUtils_BillCheck.CheckIsDate(Bill["date"]) ?
                 AppUtils.DateToStr(Bill.GetValue<string>("date")) : AppUtils.DateToStr(DateTime.Today);

            dr["Number"] = Bill.GetValue<string>("number", "");
            dr["VchType"] = _VchType;
            dr["BtypeId"] = Bill.GetValue<string>("btypeid", "");
            dr["BranchId"] = Bill.GetValue<string>("bctypeid", "");
            dr["BranchId2"] = Bill.GetValue<string>("bctypeid2", "");
            dr["EtypeId"] = Bill.GetValue<string>("etypeid", "");
            dr["KtypeId"] = Bill.GetValue<string>("ktypeid", "");
            dr["KtypeId2"] = Bill.GetValue<string>("ktypeid2", "");
            dr["Dtypeid"] = Bill.GetValue<string>("dtypeid", "");
            dr["IfCheck"] = Bill.GetValue<int>("ifcheck", 0);
            dr["Checke"] = Bill.GetValue<string>("checke", "");
            dr["Period"] = 0;
            dr["Account"] = Bill.GetValue<string>("account", "");
            // When the bill names no input operator, the logged-in UserID from the constructor is
            // recorded.
            dr["InputNo"] = Bill.GetValue<string>("inputno", UserID);
            // Unlike Date, a missing or invalid "todate" leaves the column as an empty string
            // instead of falling back to today.
            dr["ToDate"] = Bill.ContainsKey("todate") && VchServiceUtils_BillCheck.CheckIsDate(Bill["todate"]) ?
                AppUtils.DateToStr(Bill.GetValue<string>("todate")) : "";
            dr["IsOver"] = 0;
            dr["TransferNumber"] = 0;
            dr["UserOver"] = 0;
            dr["VipCardID"] = Bill.GetValue<int>("vipcardid", 0);
            dr["VipDiscount"] = Bill.GetValue<int>("vipdiscount", 0);
            dr["CardNo"] = "";
            dr["ForeignVchcode"] = 0;
            dr["SiteId"] = Bill.GetValue<int>("siteid", 0);
            dr["Summary"] = Bill.GetValue<string>("summary", "");
            dr["Comment"] = Bill.GetValue<string>("comment", "");
            // New and Edit bills are written with IfAudit 2; the Change branch below overrides it
            // to 1.
            dr["IfAudit"] = 2;
            dr["Xw_Vsf1"] = Bill.GetValue<string>("etypeid2", "");
            dr["Xw_Vsf2"] = "";
            dr["Xw_Vsf3"] = "";
            dr["Xw_Vsf4"] = "";
            dr["Xw_Vsf5"] = "";
            dr["PHID"] = Bill.GetValue<int>("phid", 0);
            // The decimal is stored into a string column, so it is kept in its text form.
            dr["Subscription"] = Bill.GetValue<decimal>("subscription", 0);
            dr["BranchId3"] = Bill.GetValue<string>("bctypeid3", "");
            dr["PosUpLoad"] = Bill.GetValue<bool>("posupload", false);
            // The header quantity is rounded to the configured quantity precision, the same
            // Pub_Qty used for the detail quantities.
            dr["Qty"] = NumberUtils.Round(Bill.GetValue<decimal>("qty", 0), ConfigNum.Pub_Qty);
            dr["ToQty"] = 0;
            dr["NtfQty"] = 0;
            dr["BackQty"] = 0;
            dr["TypeItem"] = 0;
            dr["SourceVchType"] = Bill.GetValue<int>("sourcevchtype", 0);
            dr["BillSource"] = Bill.GetValue<string>("billsource", "");
            // The source voucher code defaults to "0", not the empty string the other text fields
            // use.
            dr["OgnVchCode"] = Bill.GetValue<string>("ognvchcode", "0");
            dr["Transit"] = Bill.GetValue<string>("transit", "");
            dr["Address"] = Bill.GetValue<string>("address", "");
            dr["LinkMan"] = Bill.GetValue<string>("linkman", "");
            dr["LinkTel"] = Bill.GetValue<string>("linktel", "");
            dr["CreateDate"] = DateTime.Now.ToShortTimeString();
            // Only changed bills carry delivered quantities forward. ToQty, NtfQty and BackQty are
            // all filled from the single "toqty" value, so a toqty of 5 puts 5 into all three, and
            // the other states leave them at 0.
            if (opState == VchServiceUtils_OperateBill.VchOpenType.Change)
            {
                dr["IfAudit"] = 1;
                dr["ToQty"] = NumberUtils.Round(Bill.GetValue<decimal>("toqty", 0), ConfigNum.Pub_Qty);
                dr["NtfQty"] = NumberUtils.Round(Bill.GetValue<decimal>("toqty", 0), ConfigNum.Pub_Qty);
                dr["BackQty"] = NumberUtils.Round(Bill.GetValue<decimal>("toqty", 0), ConfigNum.Pub_Qty);
            }
            _tvpDlyNdxOrder.Rows.Add(dr);
        }

        protected virtual void Get_OrderDetail(ulong vchcode, Hashtable Bill, VchServiceUtils_OperateBill.VchOpenType opState)
        {
            // Both detail tables are created lazily, like the header table, and rows accumulate
            // across calls.
            if (_tvpBakDlyOrder == null) _tvpBakDlyOrder = Create_tvpBakDlyOrder();
            if (_tvpBakDlyOrderDetail == null) _tvpBakDlyOrderDetail = Create_tvpBakDlyOrderDetail();
            string ktypeid2 = Bill.GetValue<string>("ktypeid2", "");
            string bctypeid2 = Bill.GetValue<string>("bctypeid2", "");
            // Without a second stock id, both the branch and the stock fall back to the primary
            // "bctypeid"/"ktypeid", even when "bctypeid2" was supplied. Every goods row then uses
            // this pair.
            if (string.IsNullOrEmpty(ktypeid2))
            {
                bctypeid2 = Bill.GetValue<string>("bctypeid");
                ktypeid2 = Bill.GetValue<string>("ktypeid");
            }
            string str = "details";
            // A default operation id is looked up once per bill by voucher type and branch
            // ("bctypeid", or "bctypeid2" when the first is absent). It fills OpID for lines that
            // carry no "opid" of their own.
            int num1 = VchServiceUtils_Config.GetOperationDefaultValue(_DBHelper, int.Parse(_VchType), Bill.GetValue<string>("bctypeid", Bill.GetValue<string>("bctypeid2")));
            // The double-unit switch for the whole bill; it combines with each line's "singleunit"
            // to decide UnitRate and SingleUnit.
            bool flag = Bill.GetValue<bool>("UseDoubleUnit", false);
            // A running row number starting at 1. It is shared by a goods row and all of its size
            // rows, and it keeps counting across lines.
            int num2 = 1;

            // Bill["details"] must be a list of Hashtables, one per goods line; each line holds a
            // colour list, and each colour holds a size list.
            foreach (Hashtable hashtable in (IList)Bill[str])
            {
                // Lines without a goods id are skipped entirely. The (string) cast needs "typeid"
                // to be a string or absent.
                if (String.IsNullOrEmpty((string)hashtable["typeid"])) continue;
                // Each line reads the goods record's "unitrate1" from the database, with single
                // quotes doubled inside the id. The value is used only when double units apply.
                Hashtable hashtable1 = GetTableData("ptype", "unitrate1", "typeid='" + hashtable.GetValue<string>("typeid").Replace("'", "''") + "'", _DBHelper);
                // Each colour entry of a line produces exactly one goods row, even if all of its
                // sizes are later skipped.
                foreach (Hashtable hashtable2 in (IList)hashtable[VchServiceUtils_CSDataField.DF_ColorQty])
                {
                    int colorid = hashtable2.GetValue<int>("colorid");
                    DataRow dataRow = _tvpBakDlyOrder.NewRow();
                    dataRow["BillType"] = 0;
                    dataRow["Vchcode"] = vchcode;
                    dataRow["Vchtype"] = _VchType;
                    dataRow["DlyOrder"] = 0;
                    dataRow["BranchId"] = bctypeid2;
                    // Stock type "1" and "2" map to their own account ids; any other value,
                    // including a missing one, uses the ordinary goods account.
                    if (hashtable.GetValue<string>("stocktype") == "1")
                    {
                        dataRow["AtypeId"] = VchServiceUtils_BillAtypeId.DF_WL;
                    }
                    else if (hashtable.GetValue<string>("stocktype") == "2")
                    {
                        dataRow["AtypeId"] = VchServiceUtils_BillAtypeId.DF_STGoods;
                    }
                    else
                    {
                        dataRow["AtypeId"] = VchServiceUtils_BillAtypeId.DF_Goods;
                    }
                    dataRow["BtypeId"] = Bill.GetValue<string>("btypeid", "");
                    dataRow["EtypeId"] = Bill.GetValue<string>("etypeid", "");
                    dataRow["KtypeId"] = ktypeid2;
                    dataRow["Dtypeid"] = Bill.GetValue<string>("dtypeid", "");
                    dataRow["PtypeId"] = hashtable["typeid"].ToString();
                    // Quantities and totals come from the colour entry, while unit prices,
                    // discount and tax rate come from the goods line, so every colour of a line
                    // shares the same prices.
                    dataRow["Qty"] = NumberUtils.Round(hashtable2.GetValue<decimal>("qty", 0), ConfigNum.Pub_Qty);
                    dataRow["Discount"] = NumberUtils.Round(hashtable.GetValue<decimal>("discount", 0), ConfigNum.Pub_Discount);
                    dataRow["DiscountPrice"] = NumberUtils.Round(hashtable.GetValue<decimal>("discountprice", 0), ConfigNum.Pub_Price);
                    dataRow["VipCardId"] = 0;
                    dataRow["VipDiscount"] = 100;
                    dataRow["CostPrice"] = NumberUtils.Round(hashtable.GetValue<decimal>("costprice", 0), ConfigNum.Pub_Price);
                    dataRow["CostTotal"] = NumberUtils.Round(hashtable2.GetValue<decimal>("costtotal", 0), ConfigNum.Pub_Total);
                    // Unlike its neighbours, "retailprice" is read with no default value.
                    dataRow["RetailPrice"] = NumberUtils.Round(hashtable.GetValue<decimal>("retailprice"), ConfigNum.Pub_Price);
                    dataRow["Price"] = NumberUtils.Round(hashtable.GetValue<decimal>("price", 0), ConfigNum.Pub_Price);
                    dataRow["Total"] = NumberUtils.Round(hashtable2.GetValue<decimal>("total", 0), ConfigNum.Pub_Total);
                    dataRow["Date"] = Bill.ContainsKey("date") && VchServiceUtils_BillCheck.CheckIsDate(Bill["date"]) ?
                        AppUtils.DateToStr(Bill.GetValue<string>("date")) : AppUtils.DateToStr(DateTime.Today);
                    dataRow["Period"] = 0;
                    dataRow["Tax"] = NumberUtils.Round(hashtable.GetValue<decimal>("tax", 0), ConfigNum.Pub_Tax);
                    dataRow["TaxPrice"] = NumberUtils.Round(hashtable.GetValue<decimal>("taxprice", 0), ConfigNum.Pub_Price);
                    dataRow["TaxTotal"] = NumberUtils.Round(hashtable2.GetValue<decimal>("taxtotal", 0), ConfigNum.Pub_Total);
                    dataRow["Tax_Total"] = NumberUtils.Round(hashtable2.GetValue<decimal>("tax_total", 0), ConfigNum.Pub_Total);
                    dataRow["DiscountTotal"] = NumberUtils.Round(hashtable2.GetValue<decimal>("discounttotal", 0), ConfigNum.Pub_Total);
                    dataRow["CostMode"] = hashtable.GetValue<int>("costmode", 0);
                    dataRow["Unit"] = 0;
                    dataRow["ToQty"] = 0;
                    dataRow["IsOver"] = 0;
                    dataRow["ColorId"] = colorid;
                    dataRow["IfSupply"] = 0;
                    dataRow["Convert"] = NumberUtils.Round(hashtable2.GetValue<decimal>("convert", 0), ConfigNum.Pub_Total);
                    dataRow["BargainTotal"] = NumberUtils.Round(hashtable2.GetValue<decimal>("bargaintotal", 0), ConfigNum.Pub_Total);
                    dataRow["SaleTrait"] = "";
                    dataRow["PackCode"] = hashtable2.GetValue<string>("packid", "");
                    dataRow["PackRate"] = 0;
                    dataRow["PackQty"] = hashtable2.GetValue<decimal>("packqty", 0);
                    dataRow["Comment"] = hashtable.GetValue<string>("comment", "");
                    dataRow["RowOrderNew"] = 0;
                    dataRow["RowOrder"] = hashtable.GetValue<int>("roworder", 0);
                    dataRow["CustValue1"] = "";
                    dataRow["CustValue2"] = "";
                    dataRow["CustValue3"] = "";
                    dataRow["CustValue4"] = "";
                    dataRow["CustValue5"] = "";
                    dataRow["CustValue6"] = "";
                    // A line's own "opid" wins; otherwise the bill-wide default operation id found
                    // above is used.
                    dataRow["OpID"] = hashtable.GetValue<int>("opid", num1);
                    // When double units are on and the line is single-unit, the goods' "unitrate1"
                    // is used (1 if the lookup lacks it); in every other case the rate is 1. For
                    // example, with UseDoubleUnit true, singleunit true and unitrate1 12, UnitRate
                    // is 12 and SingleUnit is 1.
                    dataRow["UnitRate"] = flag && hashtable.GetValue<bool>("singleunit") ? hashtable1.GetValue<decimal>("unitrate1", 1) : 1;
                    dataRow["SingleUnit"] = flag && hashtable.GetValue<bool>("singleunit") ? 1 : 0;
                    // This number is what the size rows below repeat, so together with ColorID it
                    // identifies their parent goods row.
                    dataRow["PHRows"] = num2;
                    dataRow["NtfQty"] = 0;
                    dataRow["BackQty"] = 0;
                    dataRow["Tax_Price"] = NumberUtils.Round(hashtable.GetValue<decimal>("tax_price", 0), ConfigNum.Pub_Price);
                    dataRow["DUQty"] = NumberUtils.Round(hashtable2.GetValue<decimal>("aulqty", 0), ConfigNum.Pub_Qty);
                    // Only changed bills keep the line's existing "dlyorder"; new and edited bills
                    // write 0. The same rule is applied to each size row.
                    if (opState == VchServiceUtils_OperateBill.VchOpenType.Change)
                    {
                        dataRow["DlyOrder"] = hashtable.GetValue<int>("dlyorder", 0);
                    }
                    // Each colour entry must hold a size list under DF_SizeQty; every size in it
                    // is a candidate detail row.
                    foreach (Hashtable hashtable3 in (IList)hashtable2[VchServiceUtils_CSDataField.DF_SizeQty])
                    {
                        // A size with no id (read as -1) or a negative id is skipped.
                        if (hashtable3.GetValue<int>("sizeid", -1) < 0)
                        {
                            continue;
                        }
                        // A size whose quantity rounds to zero at Pub_Qty precision gets no row;
                        // for example, 0.004 at two decimals is dropped.
                        if (NumberUtils.Round(hashtable3.GetValue<decimal>("qty"), ConfigNum.Pub_Qty) == 0M)
                            continue;
                        DataRow dataRow1 = _tvpBakDlyOrderDetail.NewRow();
                        dataRow1["DlyOrder"] = 0;
                        dataRow1["VchCode"] = vchcode;
                        dataRow1["SizeID"] = hashtable3.GetValue<int>("sizeid");
                        dataRow1["ColorID"] = colorid;
                        dataRow1["Qty"] = NumberUtils.Round(hashtable3.GetValue<decimal>("qty"), ConfigNum.Pub_Qty);
                        dataRow1["ToQty"] = 0;
                        dataRow1["CostTotal"] = NumberUtils.Round(hashtable3.GetValue<decimal>("costtotal"), ConfigNum.Pub_Total);
                        dataRow1["DiscountTotal"] = NumberUtils.Round(hashtable3.GetValue<decimal>("discounttotal"), ConfigNum.Pub_Total);
                        dataRow1["Convert"] = NumberUtils.Round(hashtable3.GetValue<decimal>("convert"), ConfigNum.Pub_Total);
                        dataRow1["BargainTotal"] = NumberUtils.Round(hashtable3.GetValue<decimal>("bargaintotal"), ConfigNum.Pub_Total);
                        dataRow1["Tax_Total"] = NumberUtils.Round(hashtable3.GetValue<decimal>("tax_total"), ConfigNum.Pub_Total);
                        dataRow1["TaxTotal"] = NumberUtils.Round(hashtable3.GetValue<decimal>("taxtotal"), ConfigNum.Pub_Total);
                        dataRow1["Total"] = NumberUtils.Round(hashtable3.GetValue<decimal>("total"), ConfigNum.Pub_Total);
                        dataRow1["PHRows"] = num2;
                        dataRow1["NtfQty"] = 0;
                        dataRow1["BackQty"] = 0;
                        // The secondary-unit quantity starts at 0 and is replaced only if a
                        // matching auxiliary size entry is found below.
                        dataRow1["DUQty"] = 0;
                        if (opState == VchServiceUtils_OperateBill.VchOpenType.Change)
                        {
                            dataRow1["DlyOrder"] = hashtable.GetValue<int>("dlyorder", 0);
                        }
                        // The auxiliary size list is optional. It is searched only when the key
                        // exists and is not null.
                        if (hashtable2.ContainsKey((object)VchServiceUtils_CSDataField.DF_AulSizeQty) && hashtable2[(object)VchServiceUtils_CSDataField.DF_AulSizeQty] != null)
                        {
                            // The first auxiliary entry with a valid size id, a nonzero "aulqty"
                            // and the same size id as the current size sets DUQty, and the search
                            // stops there. Entries with zero quantity never match.
                            foreach (Hashtable hashtable4 in (IList)hashtable2[VchServiceUtils_CSDataField.DF_AulSizeQty])
                            {
                                //判断分码ID
                                if (hashtable4.GetValue<int>("sizeid", -1) < 0)
                                {
                                    continue;
                                }
                                if (hashtable4.GetValue<decimal>("aulqty") == 0M)
                                    continue;

                                //分码匹配
                                if (!(hashtable4.GetValue<int>("sizeid") == hashtable3.GetValue<int>("sizeid")))
                                    continue;
                                dataRow1["DUQty"] = hashtable4.GetValue<decimal>("aulqty", 0);
                                break;
                            }
                        }

                        // The size row is added before its parent goods row, which is added only
                        // after all of its sizes have been processed.
                        _tvpBakDlyOrderDetail.Rows.Add(dataRow1);
                    }

                    //自定义栏目
                    for (int i = 1; i <= 6; i++)
                    {
                        if (!hashtable.ContainsKey("custvalue" + i.ToString())) continue;
                        string custvalue = hashtable.GetValue<string>("custvalue" + i.ToString());
                        dataRow["custvalue" + i.ToString()] = String.IsNullOrEmpty(custvalue) ? "" : custvalue;
                    }

                    // The counter moves on after each colour row across all lines. For example, a
                    // first line with two colours and a second line with one give PHRows 1, 2 and
                    // 3.
                    num2++;
                    // The goods row is added last, after its size rows and custom values have been
                    // set, so it is complete when it enters the table.
                    _tvpBakDlyOrder.Rows.Add(dataRow);
                }
            }
        }
    }
}

/*
 * Builds the draft account-entry rows of a money voucher from a Hashtable bill, extending
 * GoodsBillData. The constructor stores the caller's identity and config, then Init picks the
 * voucher key and runs the extraction steps in a fixed order. The detail and dlyA overrides here
 * both append to _tvpMoneyBillA. Each detail line with a typeid yields a row with Period 1 and
 * UsedType 1, and each nonzero cash, bank or ticket amount on the bill yields a row with Period 0,
 * UsedType 2 and a PayTypeId. All rows share the voucher key, the draft flag and the bill date.
 */
using EvdaTra.Common;
using EvdaTra.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace EvdaTra.Vch
{
    /// <summary>
    /// 资金单据
    /// </summary>
    public class MoneyBillData : GoodsBillData
    {
        /// <summary>
        /// 提取货品单数据
        /// </summary>
        public MoneyBillData(Hashtable Bill, string in_strUserID, bool in_bJmOperator, string in_strShopName,
                         IDBHelper dbhelper, Config in_config, double in_dVersion, string in_strIus)
            : base(in_dVersion, in_strIus)
        {
            // User, operator flag, shop name and config are stored before Init, so every
            // extraction step it calls runs with them already set.
            UserID = in_strUserID;
            IsJmOperator = in_bJmOperator;
            ShopName = in_strShopName;
            ConfigNum = in_config;
            Init(Bill, dbhelper);
        }

        /// <summary>
        /// 初始单据数据
        /// </summary>
        private void Init(Hashtable Bill, IDBHelper dbhelper)
        {
            // A null bill throws before any field is assigned, so _DBHelper, _VchType and _bill
            // stay unset.
            if (Bill == null)
                throw new Exception("单据数据为空！");
            _DBHelper = dbhelper;
            _VchType = NETExtendFun.GetValue<string>(Bill, "vchtype");

            VchServiceUtils_OperateBill.VchOpenType opType = VchServiceUtils_OperateBill.VchOpenType.New;
            // A missing "vchcode" or one of zero marks a new voucher; any other value is an edit.
            if (!Bill.ContainsKey("vchcode") || NETExtendFun.GetValue<ulong>(Bill, "vchcode") == 0)
                opType = VchServiceUtils_OperateBill.VchOpenType.New;
            else
                opType = VchServiceUtils_OperateBill.VchOpenType.Edit;

            // New vouchers are keyed by "sessionid", which defaults to zero when absent, while
            // edits keep their own voucher code. The chosen key is written back into the bill after
            // the steps below, so later readers see the session key even when the input held zero.
            ulong vchcode = opType == VchServiceUtils_OperateBill.VchOpenType.New ? NETExtendFun.GetValue<ulong>(Bill, "sessionid", 0ul) : NETExtendFun.GetValue<ulong>(Bill, "vchcode");
            // Detail rows are appended to _tvpMoneyBillA before payment rows, so swapping the
            // detail and dlyA calls would change the row order.
            Get_tvpBill(vchcode, opType, Bill);
            Get_BillDataDetail(vchcode, Bill, opType);
            Get_DlyA(vchcode, Bill, opType);
            Get_tvpCarriageBill(vchcode, Bill);
            Bill["vchcode"] = vchcode;
            // The stored reference is the caller's own Hashtable, so the vchcode written just
            // above is visible to the caller as well.
            _bill = Bill;
        }

        /// <summary>
        /// 提取货品单明细数据
        /// </summary>
        protected override void Get_BillDataDetail(ulong vchcode, Hashtable Bill, VchServiceUtils_OperateBill.VchOpenType opState)
        {
            // The detail step is forwarded to the extended variant with no objSetValue table.
            Get_BillDataDetailEx(vchcode, Bill, opState, null);
        }

        /// <summary>
        /// 提取货品单明细数据
        /// </summary>
        protected override void Get_BillDataDetailEx(ulong vchcode, Hashtable Bill, VchServiceUtils_OperateBill.VchOpenType opState, Hashtable objSetValue)
        {
            // Each table is created only if absent, so a repeated call appends to the existing
            // rows instead of replacing them; of the four, only _tvpMoneyBillA receives rows here.
            if (_tvpBillData == null)
                _tvpBillData = Create_tvpBillData();
            if (_tvpBillDataDetail == null)
                _tvpBillDataDetail = Create_tvpBillDataDetail();
            if (_tvpPtypeUniqueCode == null)
                _tvpPtypeUniqueCode = Create_tvpPtypeUniqueCode();
            if (_tvpMoneyBillA == null)
                _tvpMoneyBillA = Create_tvpMoneyBillA();

            // Bill must hold an IList under "details"; if the key is missing or holds another
            // type, details is null and the loop throws, and any element that is not a Hashtable
            // fails the cast.
            IList details = Bill["details"] as IList;

            foreach (Hashtable item in details)
            {
                // Lines whose typeid is null or empty are skipped. For example, details with
                // typeids "" and "A1" give one row, for "A1".
                if (string.IsNullOrEmpty((string)item["typeid"]))
                    continue;
                DataRow drNewRow = _tvpMoneyBillA.NewRow();
                drNewRow["BillType"] = 0;
                drNewRow["VchType"] = _VchType;
                drNewRow["VchCode"] = vchcode;
                drNewRow["Draft"] = 1;
                drNewRow["AtypeId"] = NETExtendFun.GetValue<string>(item, "typeid");
                // BtypeId and EtypeId fall back to an empty string, while BranchId is read with no
                // default.
                drNewRow["BtypeId"] = NETExtendFun.GetValue<string>(Bill, "btypeid", "");
                drNewRow["BranchId"] = NETExtendFun.GetValue<string>(Bill, "bctypeid");
                drNewRow["EtypeId"] = NETExtendFun.GetValue<string>(Bill, "etypeid", "");
                drNewRow["KtypeId"] = string.Empty;
                drNewRow["Total"] = NETExtendFun.GetValue<decimal>(item, "total");
                // The bill's date is used only if the key exists and CheckIsDate accepts it;
                // otherwise today's date is used, and both paths go through DateToStr.
                drNewRow["Date"] = Bill.ContainsKey("date") && VchServiceUtils_BillCheck.CheckIsDate(Bill["date"])
                 ? AppUtils.DateToStr(NETExtendFun.GetValue<string>(Bill, "date")) : AppUtils.DateToStr(DateTime.Today);
                // Period 1 with UsedType 1 marks detail rows, as opposed to the payment rows of
                // Get_DlyAEx, which use Period 0 with UsedType 2.
                drNewRow["Period"] = 1;
                drNewRow["UsedType"] = 1;
                drNewRow["Comment"] = NETExtendFun.GetValue<string>(item, "comment", "");
                drNewRow["WLDZGroup"] = 0;
                drNewRow["DlyOrder"] = 0;
                drNewRow["Dtypeid"] = string.Empty;
                drNewRow["InvoiceTag"] = 0;
                drNewRow["InvoiceTotal"] = 0;
                drNewRow["RedOld"] = "F";
                drNewRow["RedWord"] = "F";
                drNewRow["VipCardID"] = 0;
                drNewRow["XtypeID"] = NETExtendFun.GetValue<string>(item, "xtypeid", "");
                drNewRow["PayTypeId"] = 0;
                _tvpMoneyBillA.Rows.Add(drNewRow);
            }
        }

        /// <summary>
        /// 提取dlyA数据
        /// </summary>
        protected override void Get_DlyA(ulong vchcode, Hashtable Bill, VchServiceUtils_OperateBill.VchOpenType opState)
        {
            Get_DlyAEx(vchcode, Bill, null, opState);
        }

        /// <summary>
        /// 提取dlyA数据
        /// </summary>
        protected override void Get_DlyAEx(ulong vchcode, Hashtable Bill, Hashtable objSetValue, VchServiceUtils_OperateBill.VchOpenType opState)
        {
            // Only the table this method writes to is ensured, so it also works when the detail
            // step has not run first.
            if (_tvpMoneyBillA == null)
                _tvpMoneyBillA = Create_tvpMoneyBillA();

            // Up to three payment entries are collected in the order cash, bank, ticket. For
            // example, cash 50, bankatypeid "" with banktotal 30, and ticket 10 give two rows:
            // cash 50 with PayTypeId 0 and ticket 10 with PayTypeId 3. The bank amount is dropped
            // because it has no account id.
            List<Hashtable> voLstYk = new List<Hashtable>();

            // Only a zero amount is skipped; a negative cash value still passes the != 0 test and
            // yields a row.
            if (NETExtendFun.GetValue<decimal>(Bill, "cash", 0) != 0)
            {
                Hashtable ht = new Hashtable();
                ht.Add("typeid", VchServiceUtils_BillAtypeId.DF_BaseCash);
                ht.Add("total", NETExtendFun.GetValue<decimal>(Bill, "cash"));
                // The "msg" label is kept only in this temporary entry; the row loop below never
                // copies it.
                ht.Add("msg", "现金");
                ht.Add("paytypeid", 0);
                voLstYk.Add(ht);
            }
            if (NETExtendFun.GetValue<string>(Bill, "bankatypeid", "") != ""
                && NETExtendFun.GetValue<decimal>(Bill, "banktotal", 0) != 0)
            {
                Hashtable ht = new Hashtable();
                ht.Add("typeid", NETExtendFun.GetValue<string>(Bill, "bankatypeid"));
                ht.Add("total", NETExtendFun.GetValue<decimal>(Bill, "banktotal"));
                ht.Add("msg", "账户");
                ht.Add("paytypeid", 1);
                voLstYk.Add(ht);
            }
            if (NETExtendFun.GetValue<decimal>(Bill, "ticket", 0) != 0)
            {
                Hashtable ht = new Hashtable();
                ht.Add("typeid", VchServiceUtils_BillAtypeId.DF_Ticket);
                ht.Add("total", NETExtendFun.GetValue<decimal>(Bill, "ticket"));
                ht.Add("msg", "代金券");
                ht.Add("paytypeid", 3);
                voLstYk.Add(ht);
            }
            foreach (var item in voLstYk)
            {
                DataRow drNewRow = _tvpMoneyBillA.NewRow();
                drNewRow["BillType"] = 0;
                drNewRow["VchType"] = _VchType;
                drNewRow["VchCode"] = vchcode;
                drNewRow["Draft"] = 1;
                drNewRow["AtypeId"] = NETExtendFun.GetValue<string>(item, "typeid");
                drNewRow["BtypeId"] = NETExtendFun.GetValue<string>(Bill, "btypeid", "");
                drNewRow["BranchId"] = NETExtendFun.GetValue<string>(Bill, "bctypeid");
                drNewRow["EtypeId"] = NETExtendFun.GetValue<string>(Bill, "etypeid", "");
                drNewRow["KtypeId"] = string.Empty;
                drNewRow["Total"] = NETExtendFun.GetValue<decimal>(item, "total");
                drNewRow["Date"] = Bill.ContainsKey("date") && VchServiceUtils_BillCheck.CheckIsDate(Bill["date"])
                ? AppUtils.DateToStr(NETExtendFun.GetValue<string>(Bill, "date")) : AppUtils.DateToStr(DateTime.Today);
                drNewRow["Period"] = 0;
                drNewRow["UsedType"] = 2;
                drNewRow["Comment"] = string.Empty;
                drNewRow["WLDZGroup"] = 0;
                drNewRow["DlyOrder"] = 0;
                // Payment rows take Dtypeid from the bill, while detail rows leave it empty.
                drNewRow["Dtypeid"] = NETExtendFun.GetValue<string>(Bill, "dtypeid");
                drNewRow["InvoiceTag"] = 0;
                drNewRow["InvoiceTotal"] = 0;
                drNewRow["RedOld"] = "F";
                drNewRow["RedWord"] = "F";
                drNewRow["VipCardID"] = 0;
                drNewRow["XtypeID"] = string.Empty;
                // PayTypeId comes from the entry built above: 0 for cash, 1 for a bank account and
                // 3 for a ticket.
                drNewRow["PayTypeId"] = NETExtendFun.GetValue<int>(item, "paytypeid", 0);
                _tvpMoneyBillA.Rows.Add(drNewRow);
            }
        }
    }
}

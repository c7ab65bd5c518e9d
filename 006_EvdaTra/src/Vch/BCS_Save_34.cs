/*
 * Subclasses of GoodsBillData, one for each bill type, that change how a bill is saved. Two of
 * them read the branch id from the "bctypeid3" key. Two of them override Get_DlyAEx: it turns the
 * payment fields of the Bill hashtable into a list of account hashtables, then writes one DataRow
 * per account into the inherited _tvpMoneyBillA table, creating that table first if it is null.
 * The remaining classes only pass their constructor arguments to the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using EvdaTra.Common;
using EvdaTra.DB;

namespace EvdaTra.Vch
{
    /// <summary>
    /// 商品综合费用单保存
    /// </summary>
    public class CommonBillData_34 : GoodsBillData
    {
        /// <summary>
        /// 商品费用赋值
        /// </summary>
        /// <param name="Bill">单据参数</param>
        /// <param name="in_strUserID">操作员</param>
        public CommonBillData_34(System.Collections.Hashtable Bill, string in_strUserID, bool in_bJmOperator, string in_strShopName, IDBHelper dbhelper, Config in_config, double in_dVersion, string in_strIus)
            : base(Bill, in_strUserID, in_bJmOperator, in_strShopName, dbhelper, in_config, in_dVersion, in_strIus)
        {
        }

        // 获取收支项类型
        public override string SaveBillDetail_Atype_GetBranchID(Hashtable Bill, Hashtable objSetValue, string vchType, IDBHelper dbHelper)
        {
            // The branch id comes from "bctypeid3" through SaveBillDetail_GetValue, with an empty
            // string as the fallback. The vchType and dbHelper arguments are not used here.
            return SaveBillDetail_GetValue<string>("bctypeid3", objSetValue, Bill, "");
        }
    }

    /// <summary>
    /// 商品零售单保存
    /// </summary>
    public class GoodsBillData_11 : GoodsBillData
    {
        /// <summary>
        /// 商品零售单赋值
        /// </summary>
        /// <param name="Bill">单据参数</param>
        /// <param name="in_strUserID">操作员</param>
        public GoodsBillData_11(System.Collections.Hashtable Bill, string in_strUserID, bool in_bJmOperator, string in_strShopName, IDBHelper dbhelper, Config in_config, double in_dVersion, string in_strIus)
            : base(Bill, in_strUserID, in_bJmOperator, in_strShopName, dbhelper, in_config, in_dVersion, in_strIus)
        {
        }


        /// <summary>
        /// Collects the retail bill's payments in a fixed order: cash, bank card, advance account,
        /// stored-value cards, points, preferential2 discount, WeChat, Alipay, then the old-rate
        /// discount. Each payment becomes one row in _tvpMoneyBillA. Rows are appended, so calling
        /// this again on the same instance adds more rows.
        /// </summary>
        protected override void Get_DlyAEx(ulong vchcode, Hashtable Bill, Hashtable objSetValue, VchServiceUtils_OperateBill.VchOpenType opState)
        {
            // The table is created lazily and then reused, so rows added by earlier calls stay in
            // it.
            if (_tvpMoneyBillA == null) _tvpMoneyBillA = Create_tvpMoneyBillA();

            // Each entry carries typeid, total, msg and paytypeid, and optionally cardid or
            // usedtype. msg is built but never copied into the row below.
            List<Hashtable> accounts = new List<Hashtable>();
            Hashtable account;
            #region 初始化账户信息

            // 零售账户时候
            Hashtable cur_rtl_account = this.GetRetailAtype(NETExtendFun.GetValue<string>(Bill, "bctypeid"), "11", false, false, "");

            #region 现金
            // A missing cashtotal reads as 0, so the cash section is skipped entirely unless there
            // is a nonzero cash amount.
            if (NETExtendFun.GetValue<decimal>(Bill, "cashtotal", 0) != 0)
            {
                // 现金部分组出来是多笔
                if (Bill.ContainsKey("cashpaylist") && Bill["cashpaylist"] != null && NETExtendFun.GetValue<IList>(Bill, "cashpaylist").Count > 0)
                {
                    // When a cash pay list is supplied, each of its rows becomes its own cash
                    // entry, and the change in returntotal is taken out of those rows instead of
                    // out of cashtotal.
                    IList cashpaylist = NETExtendFun.GetValue<IList>(Bill, "cashpaylist");
                    decimal returntotal = NETExtendFun.GetValue<decimal>(Bill, "returntotal", 0);
                    //重新计算cashpaylist的单据金额
                    if (returntotal != 0)
                    {
                        // Walks from the last row to the first, using up returntotal. Example:
                        // totals 50 and 30 with returntotal 40. At i=1, |30| < |40|, so
                        // returntotal becomes 10 and that row becomes 0. At i=0, |50| >= 10, so
                        // that row becomes 40 and returntotal becomes 0.
                        for (int i = cashpaylist.Count - 1; i >= 0; i--)
                        {
                            Hashtable ht = cashpaylist[i] as Hashtable;
                            // The comparison uses absolute values, while the subtraction below
                            // uses the signed values.
                            if (Math.Abs(NETExtendFun.GetValue<decimal>(ht, "total")) < Math.Abs(returntotal))
                            {
                                returntotal -= NETExtendFun.GetValue<decimal>(ht, "total");
                                ht["total"] = 0;

                            }
                            else
                            {
                                // Once returntotal has reached 0, this branch leaves every
                                // remaining row unchanged, because it subtracts 0.
                                ht["total"] = NETExtendFun.GetValue<decimal>(ht, "total") - returntotal;
                                returntotal = 0;

                            }
                        }
                    }
                    // Writes back whatever change the rows could not absorb. Example: totals 10
                    // and 5 with returntotal 20 zero both rows and leave 5. The key is written
                    // even when returntotal started at 0.
                    Bill["returntotal"] = returntotal;
                    // Rows that the change zeroed still produce cash entries, with a total of 0.
                    foreach (Hashtable cashpayrow in cashpaylist)
                    {
                        account = new Hashtable();

                        account.Add("typeid", NETExtendFun.GetValue<string>(cashpayrow, "atypeid"));
                        account.Add("total", NETExtendFun.GetValue<decimal>(cashpayrow, "total", 0));
                        account.Add("msg", "现金");
                        account.Add("paytypeid", 0);            // 现金索引项为0
                        accounts.Add(account);
                    }
                }
                else
                {
                    // Without a pay list there is a single cash entry on the retail account's
                    // "acash" type, with change deducted. Example: cashtotal 100 and returntotal
                    // 20 give 80.
                    account = new Hashtable();

                    account.Add("typeid", NETExtendFun.GetValue<string>(cur_rtl_account, "acash"));
                    account.Add("total", (NETExtendFun.GetValue<decimal>(Bill, "cashtotal", 0) - NETExtendFun.GetValue<decimal>(Bill, "returntotal", 0)));
                    account.Add("msg", "现金");
                    account.Add("paytypeid", 0);            // 现金索引项为0
                    accounts.Add(account);

                }
            }
            #endregion

            #region 银行卡
            // Bank card payments follow the same list-or-single pattern as cash, but no change is
            // deducted from them.
            if (NETExtendFun.GetValue<decimal>(Bill, "banktotal", 0) != 0)
            {
                if (Bill.ContainsKey("bankpaylist") && Bill["bankpaylist"] != null && NETExtendFun.GetValue<IList>(Bill, "bankpaylist").Count > 0)
                {
                    IList bankpaylist = NETExtendFun.GetValue<IList>(Bill, "bankpaylist");
                    foreach (Hashtable bankpayrow in bankpaylist)
                    {
                        account = new Hashtable();

                        account.Add("typeid", NETExtendFun.GetValue<string>(bankpayrow, "atypeid"));
                        account.Add("total", NETExtendFun.GetValue<decimal>(bankpayrow, "total", 0));
                        account.Add("msg", "银行卡");
                        account.Add("paytypeid", 1);            // 银行卡索引项为1
                        accounts.Add(account);
                    }
                }
                else
                {
                    // The fallback bank entry uses the retail account's "acard" type and the full
                    // banktotal.
                    account = new Hashtable();

                    account.Add("typeid", NETExtendFun.GetValue<string>(cur_rtl_account, "acard"));
                    account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "banktotal"));
                    account.Add("msg", "银行卡");
                    account.Add("paytypeid", 1);
                    accounts.Add(account);
                }
            }
            #endregion

            #region 预收预付账款
            // The advance account type depends only on the voucher type. When it is empty, yutotal
            // is ignored even if it is set.
            string yfa = VchServiceUtils_VchSet.GetVch_YSYFAtype(_VchType);
            if (!string.IsNullOrEmpty(yfa) && Bill.ContainsKey("yutotal") && NETExtendFun.GetValue<decimal>(Bill, "yutotal") != 0)
            {
                account = new Hashtable();

                account.Add("typeid", yfa);
                account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "yutotal"));
                // The label is chosen by comparing yfa with a fixed literal. A yfa of any other
                // value is labelled as payable.
                account.Add("msg", "0000200888" == yfa ? "预收账款" : "预付账款");
                account.Add("paytypeid", -1);           // 预收预付paytypeid为-1
                accounts.Add(account);
            }
            #endregion


            //储值卡消费
            IList storemoneycardpaylist = NETExtendFun.GetValue<IList>(Bill, "storemoneycardpaylist");
            // Every stored-value card payment becomes its own entry on DF_VIPSAVING, so two cards
            // give two rows.
            if (storemoneycardpaylist != null && storemoneycardpaylist.Count > 0)
            {
                foreach (Hashtable ht in storemoneycardpaylist)
                {
                    account = new Hashtable();

                    account.Add("typeid", VchServiceUtils_BillAtypeId.DF_VIPSAVING);                    // 储值卡枚举
                    account.Add("total", NETExtendFun.GetValue<decimal>(ht, "total"));
                    // cardid is stored here as a decimal and later read back as an int for
                    // VipCardID.
                    account.Add("cardid", NETExtendFun.GetValue<decimal>(ht, "cardid"));
                    account.Add("msg", string.Format("储值卡卡号“{0}”支付信息，", NETExtendFun.GetValue<string>(ht, "cardno")));
                    account.Add("paytypeid", 2);            // 消费储值卡paytypeid为2
                    accounts.Add(account);
                }
            }
            //积分支付

            IList vipintegralcardpaylist = NETExtendFun.GetValue<IList>(Bill, "vipintegralcardpaylist");
            if (vipintegralcardpaylist != null && vipintegralcardpaylist.Count > 0)
            {

                // Only the first element of the points list is used. Any further elements are
                // ignored.
                Hashtable ht = vipintegralcardpaylist[0] as Hashtable;

                account = new Hashtable();

                account.Add("typeid", "000040000300663");                    // 积分枚举
                account.Add("total", NETExtendFun.GetValue<decimal>(ht, "total"));
                account.Add("cardid", NETExtendFun.GetValue<decimal>(ht, "cardid"));
                account.Add("msg", string.Format("卡号“{0}”积分支付信息，", NETExtendFun.GetValue<string>(ht, "cardno")));
                account.Add("paytypeid", 7);            // 消费积分paytypeid为7
                accounts.Add(account);

            }
            #region 享受优惠
            // 优惠账户
            if (Bill.ContainsKey("preferential2") && NETExtendFun.GetValue<string>(Bill, "preferential2", "") != ""
                && NETExtendFun.GetValue<decimal>(Bill, "preferential2") != 0)
            {
                // Added only when preferential2 is present, is not an empty string and is nonzero.
                // usedtype 3 is set here, whereas entries without usedtype get 2 when the row is
                // built.
                account = new Hashtable();

                account.Add("typeid", VchServiceUtils_BillAtypeId.DF_YOUHUI);
                account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "preferential2"));
                account.Add("usedtype", 3);
                account.Add("msg", "优惠");
                account.Add("paytypeid", 18); // 优惠索引项为18
                accounts.Add(account);
            }
            #endregion

            #region 微信支付
            // WeChat needs a nonempty account type, and a weixintotal that is nonempty as a string
            // and nonzero as a decimal. In this retail version it always adds a new entry, even if
            // another entry already has the same typeid.
            if (!string.IsNullOrEmpty(NETExtendFun.GetValue<string>(Bill, "weixinatypeid"))
                && !string.IsNullOrEmpty(NETExtendFun.GetValue<string>(Bill, "weixintotal"))
                && NETExtendFun.GetValue<decimal>(Bill, "weixintotal") != 0)
            {

                string weixinatypeid = NETExtendFun.GetValue<string>(Bill, "weixinatypeid");
                account = new Hashtable();

                account.Add("typeid", weixinatypeid);
                account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "weixintotal"));
                account.Add("msg", "微信支付");
                account.Add("paytypeid", 4);            // 微信支付paytypeid为4
                accounts.Add(account);

            }
            #endregion
            #region 支付宝支付
            // Alipay uses the same three checks as WeChat and likewise always adds a separate
            // entry.
            if (!string.IsNullOrEmpty(NETExtendFun.GetValue<string>(Bill, "alipayatypeid"))
                && !string.IsNullOrEmpty(NETExtendFun.GetValue<string>(Bill, "alipaytotal"))
                && NETExtendFun.GetValue<decimal>(Bill, "alipaytotal") != 0)
            {

                string alipayatypeid = NETExtendFun.GetValue<string>(Bill, "alipayatypeid");
                account = new Hashtable();

                account.Add("typeid", alipayatypeid);
                account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "alipaytotal"));
                account.Add("msg", "支付宝支付");
                account.Add("paytypeid", 5);            // 支付宝支付paytypeid为5
                accounts.Add(account);

            }
            #endregion

            // 打折优惠账户 U8的预约单上有超额折扣优惠金额 
            // 当ischangediscount为0时按老的扣率来计算
            if (NETExtendFun.GetValue<string>(Bill, "ischangediscount", "1") == "0"
                && NETExtendFun.GetValue<decimal>(Bill, "preferential", 0) != 0)
            {
                // Applies only when ischangediscount is "0". A missing key defaults to "1" and is
                // skipped. Both this and the preferential2 block can add DF_YOUHUI entries with
                // paytypeid 18 on the same bill.
                account = new Hashtable();

                account.Add("typeid", VchServiceUtils_BillAtypeId.DF_YOUHUI);
                account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "preferential", 0));
                account.Add("usedtype", 3);
                account.Add("msg", "整单折让优惠");
                account.Add("paytypeid", 18); // 优惠索引项为18
                accounts.Add(account);
            }
            #endregion

            // Every row takes its counterparty, branch, employee and warehouse ids from the
            // bill-level values. Only the account type, total, used type, card id and pay type
            // vary per entry.
            foreach (Hashtable account_ in accounts)
            {
                #region 构造费用账户
                DataRow moneyRow = _tvpMoneyBillA.NewRow();
                // 费用账户信息
                moneyRow["BillType"] = 0;
                moneyRow["VchType"] = _VchType;
                moneyRow["VchCode"] = vchcode;
                // The retail version always writes Draft 1, whatever opState is.
                moneyRow["Draft"] = 1;
                moneyRow["AtypeId"] = NETExtendFun.GetValue<string>(account_, "typeid");
                moneyRow["BtypeId"] = SaveBillDetail_GetValue<string>("btypeid", objSetValue, Bill, "");
                moneyRow["BranchId"] = SaveBillDetail_GetValue<string>("bctypeid", objSetValue, Bill, "");
                moneyRow["EtypeId"] = SaveBillDetail_GetValue<string>("etypeid", objSetValue, Bill, "");
                moneyRow["KtypeId"] = SaveBillDetail_GetValue<string>("ktypeid", objSetValue, Bill, "");
                moneyRow["Total"] = NETExtendFun.GetValue<decimal>(account_, "total");
                // Uses the bill's "date" when CheckIsDate accepts it, and otherwise today's date.
                // Either way the value is formatted by AppUtils.DateToStr.
                moneyRow["Date"] = (Bill.ContainsKey("date") && Bill["date"].CheckIsDate()) ? AppUtils.DateToStr(NETExtendFun.GetValue<DateTime>(Bill, "date")) : AppUtils.DateToStr(DateTime.Today);
                moneyRow["Period"] = 0;
                // Only discount entries set usedtype (3). All other entries fall back to 2.
                moneyRow["UsedType"] = account_.ContainsKey("usedtype") ? NETExtendFun.GetValue<int>(account_, "usedtype", 2) : 2; // 默认值为2
                moneyRow["Comment"] = "";
                moneyRow["WLDZGroup"] = 0;
                moneyRow["DlyOrder"] = 0;
                moneyRow["Dtypeid"] = NETExtendFun.GetValue<string>(Bill, "dtypeid");
                moneyRow["InvoiceTag"] = 0;
                moneyRow["InvoiceTotal"] = 0;
                moneyRow["RedOld"] = "F";
                moneyRow["RedWord"] = "F";
                // Only stored-value and points entries carry cardid. For other entries this
                // depends on GetValue's default, because none is given here.
                moneyRow["VipCardID"] = NETExtendFun.GetValue<int>(account_, "cardid");
                // paytypeid identifies the payment kind: 0 cash, 1 bank, -1 advance, 2
                // stored-value, 4 WeChat, 5 Alipay, 7 points, 18 discount.
                moneyRow["PayTypeId"] = NETExtendFun.GetValue<int>(account_, "paytypeid", 0);
                //费用对象
                _tvpMoneyBillA.Rows.Add(moneyRow);
                #endregion

            }
        }
    }

    /// <summary>
    /// 商品销售通用单保存
    /// </summary>
    public class GoodsBillService_6 : GoodsBillData
    {
        /// <summary>
        /// 商品零售单赋值
        /// </summary>
        /// <param name="Bill">单据参数</param>
        /// <param name="in_strUserID">操作员</param>
        public GoodsBillService_6(System.Collections.Hashtable Bill, string in_strUserID, bool in_bJmOperator, string in_strShopName, IDBHelper dbhelper, Config in_config, double in_dVersion, string in_strIus)
            : base(Bill, in_strUserID, in_bJmOperator, in_strShopName, dbhelper, in_config, in_dVersion, in_strIus)
        {
        }

        // 获取收支项类型
        public override string SaveBillDetail_Atype_GetBranchID(Hashtable Bill, Hashtable objSetValue, string vchType, IDBHelper dbHelper)
        {
            // Same as the other "bctypeid3" override: the branch id comes from "bctypeid3", with
            // an empty-string fallback.
            return SaveBillDetail_GetValue<string>("bctypeid3", objSetValue, Bill, "");
        }
    }
    /// <summary>
    /// 商品销售单保存:45
    /// </summary>     
    public class GoodsBillService_45 : GoodsBillData
    {
        /// <summary>
        /// 商品销售单赋值
        /// </summary>
        /// <param name="Bill">单据参数</param>
        /// <param name="in_strUserID">操作员</param> 
        public GoodsBillService_45(System.Collections.Hashtable Bill, string in_strUserID, bool in_bJmOperator, string in_strShopName, IDBHelper dbhelper, Config in_config, double in_dVersion, string in_strIus)
            : base(Bill, in_strUserID, in_bJmOperator, in_strShopName, dbhelper, in_config, in_dVersion, in_strIus)
        {
        }

        /// <summary>
        /// A sales-bill variant of the retail method. Cash and bank take their account types
        /// directly from the bill. There is no cash pay list split, no change deduction and no
        /// preferential2 discount. WeChat and Alipay amounts merge into an existing entry with the
        /// same typeid. Draft depends on opState.
        /// </summary>
        protected override void Get_DlyAEx(ulong vchcode, Hashtable Bill, Hashtable objSetValue, VchServiceUtils_OperateBill.VchOpenType opState)
        {
            // Same lazy creation as above: rows accumulate across calls on this instance.
            if (_tvpMoneyBillA == null) _tvpMoneyBillA = Create_tvpMoneyBillA();

            List<Hashtable> accounts = new List<Hashtable>();
            Hashtable account;
            #region 初始化账户信息

            #region 现金
            // Cash uses the bill's "cashatypeid" and the full cashtotal, so returntotal plays no
            // part here.
            if (NETExtendFun.GetValue<decimal>(Bill, "cashtotal", 0) != 0)
            {
                account = new Hashtable();

                account.Add("typeid", NETExtendFun.GetValue<string>(Bill, "cashatypeid"));
                account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "cashtotal"));
                account.Add("msg", "现金");
                account.Add("paytypeid", 0); // 现金索引项为0
                accounts.Add(account);
            }
            #endregion

            #region 银行卡
            // A single bank entry uses "bankatypeid". Any bank pay list in the bill is not read.
            if (NETExtendFun.GetValue<decimal>(Bill, "banktotal", 0) != 0)
            {
                account = new Hashtable();

                account.Add("typeid", NETExtendFun.GetValue<string>(Bill, "bankatypeid"));
                account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "banktotal"));
                account.Add("msg", "账户");
                account.Add("paytypeid", 1);            // 银行卡索引项为1
                accounts.Add(account);
            }
            #endregion

            #region 预收预付账款
            string yfa = VchServiceUtils_VchSet.GetVch_YSYFAtype(_VchType);
            // There is no ContainsKey check here: a missing yutotal reads as 0 through the
            // explicit default, so the advance entry is skipped.
            if (!string.IsNullOrEmpty(yfa) && NETExtendFun.GetValue<decimal>(Bill, "yutotal", 0) != 0)
            {
                account = new Hashtable();
                account.Add("typeid", yfa);
                account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "yutotal"));
                account.Add("msg", "0000200888" == yfa ? "预收账款" : "预付账款");
                account.Add("paytypeid", -1);           // 预收预付paytypeid为-1
                accounts.Add(account);
            }
            #endregion

            //储值卡消费
            IList storemoneycardpaylist = NETExtendFun.GetValue<IList>(Bill, "storemoneycardpaylist", null);
            // The stored-value list is read with an explicit null default. Each card adds its own
            // DF_VIPSAVING entry.
            if (storemoneycardpaylist != null && storemoneycardpaylist.Count > 0)
            {
                foreach (Hashtable ht in storemoneycardpaylist)
                {
                    account = new Hashtable();

                    account.Add("typeid", VchServiceUtils_BillAtypeId.DF_VIPSAVING);                    // 储值卡枚举
                    account.Add("total", NETExtendFun.GetValue<decimal>(ht, "total"));
                    account.Add("cardid", NETExtendFun.GetValue<decimal>(ht, "cardid"));
                    account.Add("msg", string.Format("储值卡卡号“{0}”支付信息，", NETExtendFun.GetValue<string>(ht, "cardno")));
                    account.Add("paytypeid", 2);            // 消费储值卡paytypeid为2
                    accounts.Add(account);
                }
            }
            //积分支付
            IList vipintegralcardpaylist = NETExtendFun.GetValue<IList>(Bill, "vipintegralcardpaylist", null);
            if (vipintegralcardpaylist != null && vipintegralcardpaylist.Count > 0)
            {
                // As in the retail version, only the first points payment is used.
                Hashtable ht = vipintegralcardpaylist[0] as Hashtable;
                account = new Hashtable();

                account.Add("typeid", "000040000300663");                    // 积分枚举
                account.Add("total", NETExtendFun.GetValue<decimal>(ht, "total"));
                account.Add("cardid", NETExtendFun.GetValue<decimal>(ht, "cardid"));
                account.Add("msg", string.Format("卡号“{0}”积分支付信息，", NETExtendFun.GetValue<string>(ht, "cardno")));
                account.Add("paytypeid", 7);            // 消费积分paytypeid为7
                accounts.Add(account);
            }

            #region 微信支付
            // Checks the same three conditions as the retail version before it looks for a
            // matching entry.
            if (!string.IsNullOrEmpty(NETExtendFun.GetValue<string>(Bill, "weixinatypeid", ""))
                && !string.IsNullOrEmpty(NETExtendFun.GetValue<string>(Bill, "weixintotal"))
                && NETExtendFun.GetValue<decimal>(Bill, "weixintotal") != 0)
            {

                string weixinatypeid = NETExtendFun.GetValue<string>(Bill, "weixinatypeid");
                // Looks for an earlier entry with the same account type. Example: bankatypeid
                // equal to weixinatypeid, with banktotal 100 and weixintotal 30, gives one entry
                // of 130 that keeps paytypeid 1 and msg "账户".
                account = accounts.FirstOrDefault(m => NETExtendFun.GetValue<string>(m, "typeid") == weixinatypeid);
                if (account == null)
                {
                    account = new Hashtable();

                    account.Add("typeid", weixinatypeid);
                    account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "weixintotal"));
                    account.Add("msg", "微信支付");
                    account.Add("paytypeid", 4);            // 微信支付paytypeid为4
                    accounts.Add(account);
                }
                else
                {
                    // On a match only total changes. The existing entry's paytypeid, msg and
                    // cardid are kept.
                    account["total"] = NETExtendFun.GetValue<decimal>(account, "total") + NETExtendFun.GetValue<decimal>(Bill, "weixintotal");
                }
            }
            #endregion
            #region 支付宝支付
            if (!string.IsNullOrEmpty(NETExtendFun.GetValue<string>(Bill, "alipayatypeid", ""))
                && !string.IsNullOrEmpty(NETExtendFun.GetValue<string>(Bill, "alipaytotal"))
                && NETExtendFun.GetValue<decimal>(Bill, "alipaytotal") != 0)
            {

                string alipayatypeid = NETExtendFun.GetValue<string>(Bill, "alipayatypeid");
                // Alipay can merge into any earlier entry with the same typeid, including one
                // created by the WeChat block just above.
                account = accounts.FirstOrDefault(m => NETExtendFun.GetValue<string>(m, "typeid") == alipayatypeid);
                if (account == null)
                {
                    account = new Hashtable();

                    account.Add("typeid", alipayatypeid);
                    account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "alipaytotal"));
                    account.Add("msg", "支付宝支付");
                    account.Add("paytypeid", 5);            // 支付宝支付paytypeid为5
                    accounts.Add(account);
                }
                else
                {
                    account["total"] = NETExtendFun.GetValue<decimal>(account, "total") + NETExtendFun.GetValue<decimal>(Bill, "alipaytotal");
                }
            }
            #endregion

            // 打折优惠账户 U8的预约单上有超额折扣优惠金额 
            // 当ischangediscount为0时按老的扣率来计算
            if (NETExtendFun.GetValue<string>(Bill, "ischangediscount", "1") == "0"
                && NETExtendFun.GetValue<decimal>(Bill, "preferential", 0) != 0)
            {
                // The same old-rate discount rule as the retail version: skipped unless
                // ischangediscount is "0" and preferential is nonzero.
                account = new Hashtable();

                account.Add("typeid", VchServiceUtils_BillAtypeId.DF_YOUHUI);
                account.Add("total", NETExtendFun.GetValue<decimal>(Bill, "preferential", 0));
                account.Add("usedtype", 3);
                account.Add("msg", "整单折让优惠");
                account.Add("paytypeid", 18); // 优惠索引项为18
                accounts.Add(account);
            }
            #endregion

            // One row per entry left after merging, so merged WeChat and Alipay amounts give no
            // rows of their own.
            foreach (Hashtable account_ in accounts)
            {
                #region 构造费用账户
                DataRow moneyRow = _tvpMoneyBillA.NewRow();
                // 费用账户信息
                moneyRow["BillType"] = 0;
                moneyRow["VchType"] = _VchType;
                moneyRow["VchCode"] = vchcode;
                // Rows are written with Draft 4 when the bill is opened in Accept mode, and with
                // Draft 1 otherwise.
                moneyRow["Draft"] = opState == VchServiceUtils_OperateBill.VchOpenType.Accept ? 4 : 1;
                moneyRow["AtypeId"] = NETExtendFun.GetValue<string>(account_, "typeid");
                moneyRow["BtypeId"] = SaveBillDetail_GetValue<string>("btypeid", objSetValue, Bill, "");
                moneyRow["BranchId"] = SaveBillDetail_GetValue<string>("bctypeid", objSetValue, Bill, "");
                moneyRow["EtypeId"] = SaveBillDetail_GetValue<string>("etypeid", objSetValue, Bill, "");
                moneyRow["KtypeId"] = SaveBillDetail_GetValue<string>("ktypeid", objSetValue, Bill, "");
                moneyRow["Total"] = NETExtendFun.GetValue<decimal>(account_, "total");
                moneyRow["Date"] = (Bill.ContainsKey("date") && Bill["date"].CheckIsDate()) ? AppUtils.DateToStr(NETExtendFun.GetValue<DateTime>(Bill, "date")) : AppUtils.DateToStr(DateTime.Today);
                moneyRow["Period"] = 0;
                moneyRow["UsedType"] = account_.ContainsKey("usedtype") ? NETExtendFun.GetValue<int>(account_, "usedtype", 2) : 2; // 默认值为2
                moneyRow["Comment"] = "";
                moneyRow["WLDZGroup"] = 0;
                moneyRow["DlyOrder"] = 0;
                moneyRow["Dtypeid"] = NETExtendFun.GetValue<string>(Bill, "dtypeid");
                moneyRow["InvoiceTag"] = 0;
                moneyRow["InvoiceTotal"] = 0;
                moneyRow["RedOld"] = "F";
                moneyRow["RedWord"] = "F";
                // This variant gives cardid an explicit default of 0 for entries without a card.
                moneyRow["VipCardID"] = NETExtendFun.GetValue<int>(account_, "cardid", 0);
                moneyRow["PayTypeId"] = NETExtendFun.GetValue<int>(account_, "paytypeid", 0);
                //费用对象
                _tvpMoneyBillA.Rows.Add(moneyRow);
                #endregion

            }
        }
    }
    /// <summary>
    /// 商品销售退货单保存:226
    /// </summary>
    public class GoodsBillService_226 : GoodsBillData
    {
        /// <summary>
        /// 商品销售单赋值
        /// </summary>
        /// <param name="Bill">单据参数</param>
        /// <param name="in_strUserID">操作员</param> 
        public GoodsBillService_226(System.Collections.Hashtable Bill, string in_strUserID, bool in_bJmOperator, string in_strShopName, IDBHelper dbhelper, Config in_config, double in_dVersion, string in_strIus)
            : base(Bill, in_strUserID, in_bJmOperator, in_strShopName, dbhelper, in_config, in_dVersion, in_strIus)
        {
        }

    }
    /// <summary>
    /// 商品销售订单保存:251
    /// </summary>
    public class GoodsBillService_251 : GoodsBillData
    {
        /// <summary>
        /// 商品销售订单赋值
        /// </summary>
        /// <param name="Bill">单据参数</param>
        /// <param name="in_strUserID">操作员</param> 
        public GoodsBillService_251(System.Collections.Hashtable Bill, string in_strUserID, bool in_bJmOperator, string in_strShopName, IDBHelper dbhelper, Config in_config, double in_dVersion, string in_strIus)
            : base(Bill, in_strUserID, in_bJmOperator, in_strShopName, dbhelper, in_config, in_dVersion, in_strIus)
        {
        }


    }
}

/*
 * Shared helpers for bill services. Guard methods throw a plain Exception when a condition holds.
 * Two builders create the Hashtable returned after a successful save, copying selected keys from
 * the submitted bill and attaching a second bill Hashtable under "bill". GetComment builds a
 * Chinese summary sentence for a bill: it reads ids from the bill header and its first detail row,
 * resolves them to display names through AppUtils lookups on dbHelper, then picks a sentence
 * template by vchtype.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using EvdaTra.DB;
using EvdaTra.Common;
using EvdaTra.Common.Util;
using EvdaTra.Vch;

namespace EvdaTra.Vch
{
    /// <summary>
    /// 单据服务 帮助类
    /// 通用、新的操作，单据操作相关的统一定义到VchServiceHelp工具方法
    /// </summary>
    public static class VchServiceUtils
    {
        /// <summary>
        /// 单据库存类型
        /// </summary>
        /// <param name="strVchType"></param>
        /// <returns></returns>
        public static int GetBillStockType(string strVchType)
        {
            int StockType = (int)StockTypeEnum.Order;

            return StockType;
        }
        #region 错误检查 条件为true时 抛出异常

        /// <summary>
        /// Format overload: err is a composite format string filled from args by string.Format, so
        /// a placeholder index beyond args.Length raises FormatException rather than this message.
        /// The thrown type is System.Exception.
        /// </summary>
        public static void CheckError(bool condition, string err, params object[] args)
        {
            if (condition)
                throw new Exception(string.Format(err, args));
        }

        /// <summary>
        /// 错误检查 条件为true时 抛出异常
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="innerException"></param>
        /// <param name="err"></param>
        /// <param name="args"></param>
        public static void CheckError(bool condition, Exception innerException, string err, params object[] args)
        {
            // Same as the format overload, but wraps innerException so the original type and stack
            // stay reachable through InnerException.
            if (condition)
                throw new Exception(string.Format(err, args), innerException);
        }

        /// <summary>
        /// Plain-text overload: err is thrown verbatim, so braces in it are not read as
        /// placeholders. A call with only a condition and a message binds here rather than to the
        /// params overload, because C# prefers the non-expanded form.
        /// </summary>
        public static void CheckError(bool condition, string err)
        {
            if (condition)
                throw new Exception(err);
        }


        /// <summary>
        /// 错误检查 条件为true时 抛出异常
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="e"></param>
        /// <param name="err"></param>
        /// <param name="args"></param>
        public static void CheckSystemExceptionError(bool condition, Exception e, string err, params object[] args)
        {
            // This is an exact type comparison. Only an exception whose runtime type is
            // System.Exception itself gets its message appended after a blank line. Derived types
            // such as ArgumentException keep just err, with their details left in InnerException.
            if (e.GetType() == typeof(Exception))
            {
                err += "\n\n" + e.Message;
            }
            // The combined text still goes through string.Format with args, and e becomes the
            // inner exception.
            CheckError(condition, e, err, args);
        }

        #endregion

        /// <summary>
        /// 单据保存成功之后的返回值
        /// </summary>
        /// <param name="Bill"></param>
        /// <param name="NewBill">需要返回的新的单据，一般用作获取单据编号，单据用作提交更改之类的</param>
        public static Hashtable CreateOkResult(Hashtable Bill, Hashtable NewBill)
        {
            // Builds the reply sent back after a save. type is the fixed marker "ok". savetag is
            // copied through the raw indexer, so it keeps whatever type and value the caller sent.
            // Every other entry is read through GetValue with the requested type.
            Hashtable retHash = new Hashtable();
            retHash["type"] = "ok";
            retHash["savetag"] = Bill["savetag"];
            retHash["billtype"] = Bill.GetValue<string>("billtype");
            retHash["vchcode"] = Bill.GetValue<ulong>("vchcode", 0);
            retHash["delDraftTip"] = Bill.GetValue<bool>("delDraftTip");
            retHash["draftDel"] = Bill.GetValue<bool>("draftDel");
            retHash["draftOtherDel"] = Bill.GetValue<bool>("draftOtherDel");
            retHash["inputno"] = Bill.GetValue<string>("inputno", "");
            retHash["UserID"] = Bill.GetValue<string>("UserID");
            // NewBill is stored as a reference, so later changes to that Hashtable show up in the
            // result.
            retHash["bill"] = NewBill;
            retHash["ishint"] = Bill.GetValue<int>("ishint");
            retHash["vipcardid"] = Bill.GetValue<int>("vipcardid");
            // ishint, vipcardid and UpdateVirtualGoods appear only in this builder.
            retHash["UpdateVirtualGoods"] = Bill.GetValue<int>("UpdateVirtualGoods", 0);//是否更新了虚拟商品
            return retHash;
        }
        /// <summary>
        /// 单据保存成功之后的返回值
        /// </summary>
        /// <param name="Bill"></param>
        /// <param name="NewBill">需要返回的新的单据，一般用作获取单据编号，单据用作提交更改之类的</param>
        public static Hashtable CreateOkResultReturnCode(Hashtable Bill, Hashtable NewBill, int AcceptDraft)
        {
            // Variant of CreateOkResult that also reports AcceptDraft and oldvchcode but omits
            // ishint, vipcardid and UpdateVirtualGoods. Reading those keys from this result gives
            // null.
            Hashtable retHash = new Hashtable();
            retHash["type"] = "ok";
            retHash["AcceptDraft"] = AcceptDraft;
            retHash["savetag"] = Bill["savetag"];
            retHash["billtype"] = Bill.GetValue<string>("billtype");
            retHash["vchcode"] = Bill.GetValue<ulong>("vchcode", 0);
            retHash["oldvchcode"] = Bill.GetValue<ulong>("oldvchcode", 0);
            retHash["delDraftTip"] = Bill.GetValue<bool>("delDraftTip");
            retHash["draftDel"] = Bill.GetValue<bool>("draftDel");
            retHash["draftOtherDel"] = Bill.GetValue<bool>("draftOtherDel");
            retHash["inputno"] = Bill.GetValue<string>("inputno", "");
            retHash["UserID"] = Bill.GetValue<string>("UserID");
            retHash["bill"] = NewBill;
            return retHash;
        }

        /// <summary>
        /// 返回单据备注
        /// </summary>
        /// <param name="Bill"></param>
        /// <returns></returns>
        public static string GetComment(Hashtable Bill, bool IsJmOperator, string ShopName, IDBHelper dbHelper, Config ConfigNum)
        {
            // Precondition: Bill["details"] must be a non-empty IList of Hashtables. The first row
            // is indexed unconditionally below, so an empty list throws
            // ArgumentOutOfRangeException and a missing list throws NullReferenceException.
            int Vchtype = Bill.GetValue<int>("vchtype");
            // 总价,当做平均价计算
            string Utype = "";
            decimal total = 0.00M;
            // For the vchtypes listed here, the account is the typeid of the first detail and the
            // amount is the sum of every detail's total. For example, details with totals 100 and
            // 50.5 give 150.5. All other vchtypes take atypeid from the first detail and the
            // header total instead.
            if (
                Vchtype == 35
                || Vchtype == 36
                || Vchtype == 93
                || Vchtype == 77
                || Vchtype == 115
                || Vchtype == 116
                || Vchtype == 128
                || Vchtype == 129
                || Vchtype == 4
                || Vchtype == 66
                || Vchtype == 125
                || Vchtype == 84
                || Vchtype == 85
                || Vchtype == 78//折旧
                )
            {
                // Utype is still a raw id at this point; it is resolved after both branches,
                // scoped by the branch in bcbranchid.
                Utype = ((Bill["details"] as IList)[0] as Hashtable).GetValue<string>("typeid");
                for (int i = 0; i < (Bill["details"] as IList).Count; i++)
                {
                    total += ((Bill["details"] as IList)[i] as Hashtable).GetValue<decimal>("total");
                }
            }
            else
            {
                Utype = ((Bill["details"] as IList)[0] as Hashtable).GetValue<string>("atypeid");
                total = Bill.GetValue<decimal>("total", 0);
            }
            // bjUtype is the first detail's typeid, resolved as a ptype below. It is the item
            // named in the goods templates, while Utype feeds the money and asset templates.
            string bjUtype = ((Bill["details"] as IList)[0] as Hashtable).GetValue<string>("typeid");
            string branchid = Bill.GetValue<string>("bctypeid", "");
            string btypeid = Bill.GetValue<string>("btypeid", "");
            string employeeid = Bill.GetValue<string>("etypeid", "");
            string stockid = Bill.GetValue<string>("ktypeid", "");
            // branchid and bcbranchid both read bctypeid. branchid is replaced by a branch name,
            // while bcbranchid stays raw and is passed to the account lookup.
            string bcbranchid = Bill.GetValue<string>("bctypeid", "");
            string strComment = "";

            // oldUtype keeps the unresolved account id; the BalanceAccount case prints it instead
            // of the looked-up name.
            string oldUtype = Utype;
            Utype = AppUtils.GetAtypeFullName(Utype, bcbranchid, dbHelper);

            // Every id is resolved through dbHelper here, before the switch, whichever template
            // ends up using it.
            bjUtype = AppUtils.GetBaseFullName("ptype", bjUtype, dbHelper);
            branchid = AppUtils.GetBaseFullName("branch", branchid, dbHelper);
            btypeid = AppUtils.GetBaseFullName("btype", btypeid, dbHelper);
            employeeid = AppUtils.GetBaseFullName("employee", employeeid, dbHelper);
            stockid = AppUtils.GetBaseFullName("stock", stockid, dbHelper);

            // byquotetype stays "0" unless IsJmOperator is set and vchtype is 251 or 252; in that
            // case the BYM value is read from sysdata. It only changes the ListReturnVch and
            // ListOutVch wording below.
            string byquotetype = "0";
            if (IsJmOperator)
            {
                if (Vchtype == 251 || Vchtype == 252)
                {
                    byquotetype = AppUtils.CheckUserConfig(dbHelper, "sysdata", "BYM", "0");
                }
            }
            // Each case fills strComment with party, item or account names and ends with the
            // employee name after a colon. Cases that print money pass total, "total", 2 and
            // ConfigNum to FormatNumberZeroString. A vchtype with no case leaves strComment empty.
            switch (Vchtype)
            {
                case (int)VchType.Buy://采购
                    // Only the first detail's item is named, followed by 等, even when the bill has
                    // many rows. Cases such as Buy and JMPurchase differ only in wording.
                    strComment = "从【" + btypeid + "】订货购进【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.JMPurchase:
                    strComment = "从【" + btypeid + "】购进【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.BillPurchase://采购发票处理
                    strComment = "从【" + btypeid + "】购进【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.BuyBack://采购退货
                    strComment = "采购退货【" + bjUtype + "】等给【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.JMPurchaseReturn:
                    strComment = "采购退货【" + bjUtype + "】等给【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.NewSale://销售
                    strComment = "销售【" + bjUtype + "】等给【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.JMSale:
                    strComment = "销售【" + bjUtype + "】等给【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.SaleBack:
                    strComment = "【" + btypeid + "】销售退货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.JMSaleReturn:
                    strComment = "【" + btypeid + "】销售退货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.JMStoreSale:
                    strComment = "机构【" + branchid + "】销售【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.RealTradeSaleReturn://加盟商商品销售退回
                    strComment = "【" + btypeid + "】销售退货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.Sale://销售
                    strComment = "销售【" + bjUtype + "】等给【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.SaleBack1:
                    strComment = "【" + btypeid + "】销售退货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.QuoteOrder://销售订货
                    strComment = "销售订货【" + bjUtype + "】等给【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.SaleOrderBack://销售订单退回 
                    strComment = "【" + btypeid + "】销售退换货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.Amalgamate://组合
                    strComment = "用原料【" + bjUtype + "】等拆卸或组装:" + employeeid;
                    break;
                case (int)VchType.Give://赠送
                    strComment = "赠送【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.PresentIn://拿赠品
                    strComment = "获赠【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.InferiorSale://报损
                    strComment = "报损【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.InferiorSale2://报溢
                    strComment = "报溢【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.PriceAdjust://变更商品档案
                    strComment = "部份调整【" + bjUtype + "】等的成本价:" + employeeid;
                    break;
                case (int)VchType.Allocation:// 调拨
                    strComment = "调拨【" + bjUtype + "】等货到【" + stockid + "】: " + employeeid;
                    break;
                case (int)VchType.AllocationAdjust:// 调价拨出
                    strComment = "从【" + stockid + "】变价调拨【" + bjUtype + "】等货:" + employeeid;
                    break;
                case (int)VchType.Charge://费用
                    strComment = "现金付【" + Utype + "】等费用" + AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum) + "元:" + employeeid;
                    break;
                case (int)VchType.Charge1:
                    strComment = "【" + Utype + "】等费用共" + AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum) + "元:" + employeeid;
                    break;
                case (int)VchType.Incoming://收入
                    strComment = "【" + Utype + "】等收入共" + AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum) + "元:" + employeeid;
                    break;
                case (int)VchType.Collection://收款
                    strComment = "【" + Utype + "】等收到款共" + AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum) + "元:" + employeeid;
                    break;
                case (int)VchType.CollectionFrom://客户收款
                    strComment = "【" + Utype + "】收到【" + btypeid + "】款" + AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum) + "元:" + employeeid;
                    break;
                case (int)VchType.Payment://付款
                    strComment = "【" + Utype + "】付款给【" + btypeid + "】" + AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum) + "元:" + employeeid;
                    break;
                case (int)VchType.Invest://购置固定资产
                    strComment = "购置【" + Utype + "】等固定资产:" + employeeid;
                    break;
                case (int)VchType.Depreciation://折旧
                    strComment = "折旧【" + Utype + "】等固定资产:" + employeeid;
                    break;
                case (int)VchType.Sale2://处置固定资产
                    strComment = "变卖【" + Utype + "】等固定资产:" + employeeid;
                    break;
                case (int)VchType.Pandect://待摊
                    strComment = "待摊::" + employeeid;
                    break;
                // 变价摊销
                case (int)VchType.PriceAmortize:
                    strComment = "摊销::" + employeeid;
                    break;

                // 往来账亏损/盈利
                case (int)VchType.InitBtypeARLossAdjust:
                    strComment = "调账::在【" + btypeid + "】的往来账上亏损" + AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum) + "元:" + employeeid;
                    break;
                case (int)VchType.InitBtypeARProfitAdjust:
                    strComment = "调账::在【" + btypeid + "】的往来账上盈利" + AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum) + "元:" + employeeid;
                    break;
                case (int)VchType.InitBtypeAPLossAdjust:
                    strComment = "调账::在【" + btypeid + "】的往来账上亏损" + AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum) + "元:" + employeeid;
                    break;
                case (int)VchType.InitBtypeAPProfitAdjust:
                    strComment = "调账::在【" + btypeid + "】的往来账上盈利" + AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum) + "元:" + employeeid;
                    break;

                // 调账亏损盘点
                case (int)VchType.InitStockProfitAdjust:
                    strComment = "调账::调账亏损盘点:" + employeeid;
                    break;

                case (int)VchType.SaleJs://委托商品
                    strComment = "委托【" + bjUtype + "】等给【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.SaleBackJs://委托商品退货  STYLEJSTHD
                    strComment = "委托退货【" + bjUtype + "】等【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.HandleJs://委托商品结算
                    strComment = "委托结算【" + bjUtype + "】等【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.PurchaseJs://入委托商品
                    strComment = "受托【" + bjUtype + "】等从【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.PurchaseBackJs://受托商品退货
                    strComment = "受托退货【" + bjUtype + "】等给【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.InferiorPurchaseJs://受托商品调价
                    strComment = "受托调价【" + bjUtype + "】等【" + btypeid + "】:" + employeeid;
                    break;
                case (int)VchType.RetailBackJs1://委托商品零售退货 STYLEJSSTHD
                    strComment = "从【" + btypeid + "】零售退货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.InventoryCensus://商品盘点
                    strComment = "盘点商品【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.ApplyAllocationGods://申请配货
                    strComment = "【" + stockid + "】申请配货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.AllocationGodsPrice://调价配货
                    strComment = "向【" + stockid + "】变价配货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.AllocationGods://普通配货
                    strComment = "向【" + stockid + "】同价配货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.ReturnsAllocation://配货退货
                    strComment = "【" + stockid + "】申请退货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.AllocationPrice://加盟商变价配货退回
                    strComment = "向【" + stockid + "】变价配货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.AllocationInferiorPrice://加盟商同价配货退回
                    strComment = "向【" + stockid + "】同价配货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.AllocationChitGods://加盟商商品 【配货退回】
                    strComment = "【" + stockid + "】配货退回【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.StockAllocation://调拨
                    strComment = "在途库和【" + stockid + "】调拨【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.StockToStockAllocation:
                    strComment = "【" + stockid + "】向【" + stockid + "】配货差额调整:" + employeeid;
                    break;
                case (int)VchType.AllocationGoodsBG:
                    strComment = "【" + branchid + "】申请配货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.JMAllocation:
                    strComment = "向【" + branchid + "】配货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.StoreSaleVch:
                    strComment = "向【" + branchid + "】配货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.ListReturnVch://其他单据
                    // byquotetype "1" switches to purchase wording (进货单) instead of the generic
                    // other-inbound wording; ListOutVch below uses the same flag.
                    strComment = byquotetype == "1" ? "进货单【" + bjUtype + "】等:" + employeeid : "其他入库【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.ListOutVch://其他出库
                    strComment = byquotetype == "1" ? "进货退货【" + bjUtype + "】等:" + employeeid : "其他出库【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.JMStoreReturnApply://加盟商机构申请退回
                    // These return cases name the branch from bctypeid2. It is not among the ids
                    // resolved before the switch, so it is looked up here.
                    string strbtypeid2 = Bill.GetValue<string>("bctypeid2", "");
                    strbtypeid2 = AppUtils.GetBaseFullName("branch", strbtypeid2, dbHelper);
                    strComment = "【" + strbtypeid2 + "】加盟商机构申请退货【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.JMStoreReturn://加盟商商品配货退回
                    string strbtypeid2_1 = Bill.GetValue<string>("bctypeid2", "");
                    strbtypeid2_1 = AppUtils.GetBaseFullName("branch", strbtypeid2_1, dbHelper);
                    strComment = "【" + strbtypeid2_1 + "】配货退回【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.StoreGoodsReturn://门店退报货单生成出库单
                    string strbtypeid2_2 = Bill.GetValue<string>("bctypeid2", "");
                    strbtypeid2_2 = AppUtils.GetBaseFullName("branch", strbtypeid2_2, dbHelper);
                    strComment = "【" + strbtypeid2_2 + "】配货退回【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.ReplaceCommodity://替换商品
                    strComment = "对【" + stockid + "】的【" + bjUtype + "】等进行明细调整:" + employeeid;
                    break;
                // 2008 account
                case (int)VchType.BalanceAccount:
                    strComment = "与【" + btypeid + "】结算【" + oldUtype + "】等:" + employeeid;
                    break;
                // 2008 vip
                case (int)VchType.VipSale:
                    strComment = "报损【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.VipStockSale:
                    strComment = "报溢【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.VipGive:
                    strComment = "获赠【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.VipPresentOut:
                    strComment = "赠送【" + bjUtype + "】等:" + employeeid;
                    break;
                case (int)VchType.VipPriceAdjust:
                    strComment = "对【" + bjUtype + "】等进行明细调整:" + employeeid;
                    break;
                case (int)VchType.FillVoucher: //会计凭证
                    // Utype here is whichever account was chosen and resolved above, depending on
                    // whether vchtype is in the listed group.
                    strComment = "【会计凭证】" + Utype + ".经手人:" + employeeid;
                    break;
                case (int)VchType.OtherCostHX: //应收核销单
                    // Write-off bills pick their text by hxtype and name both outBtype and
                    // inBtype, each resolved as a btype. An hxtype matching none of the three enum
                    // cases leaves strComment empty.
                    int hxtype = Bill.GetValue<int>("hxtype", 0);
                    string outBtype = Bill.GetValue<string>("outBtype");
                    string inBtype = Bill.GetValue<string>("inBtype");
                    outBtype = AppUtils.GetBaseFullName("btype", outBtype, dbHelper);
                    inBtype = AppUtils.GetBaseFullName("btype", inBtype, dbHelper);
                    switch (hxtype)
                    {
                        case (int)OtherCostHXService.HxTypeEnum.ARToAR:
                            strComment = string.Format("【{0}】应收冲抵【{1}】应收{2}元等：{3}", outBtype, inBtype, AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum), employeeid);
                            break;
                        case (int)OtherCostHXService.HxTypeEnum.APToAP:
                            strComment = string.Format("【{0}】应付冲抵【{1}】应付{2}元等：{3}", outBtype, inBtype, AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum), employeeid);
                            break;
                        case (int)OtherCostHXService.HxTypeEnum.ARToAP:
                            strComment = string.Format("【{0}】应收冲抵【{1}】应付{2}元等：{3}", outBtype, inBtype, AppUtils.FormatNumberZeroString(total, "total", 2, ConfigNum), employeeid);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            // A non-empty ShopName is prefixed to whatever was built. When no template matched,
            // the result is just the shop prefix followed by a comma.
            if (!string.IsNullOrEmpty(ShopName))
            {
                strComment = "商店【" + ShopName + "】做单," + strComment;
            }

            return strComment;
        }

    }
}

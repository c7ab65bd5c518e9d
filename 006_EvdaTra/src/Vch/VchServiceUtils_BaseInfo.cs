/*
 * Reads counterparty balances and issues bill numbers against the database. GetBtypeYSYF works out
 * which branch and which counterparty to query from the bill parameters. It asks
 * OperationConfigService whether arrears are shown summed across branches (cboArrearsShow = 1) or
 * for one branch–unit pair. It then builds the SQL by string formatting, with SqlEscape applied to
 * each embedded id, and turns the first row into rounded receivable and payable totals plus a
 * signed net figure. GetVchNumber passes type, date, branch, host address and a uniqueness flag to
 * the FN_VchNumber_Get procedure and returns its output parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdaTra.Common;
using EvdaTra.DB;
using EvdaTra.Common.Util;
using System.Data;
using EvdaTra.Vch;

namespace EvdaTra.Vch
{
    /// <summary>
    ///VchServiceUtils_BasicInfo 的摘要说明
    /// </summary>
    public class VchServiceUtils_BaseInfo
    {
        /// <summary>
        /// SQL字符串值转义单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubles every single quote so the value can sit inside a single-quoted T-SQL
            // literal. null passes through as null, which string.Format renders as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 单据获取往来单位当月累计应收应付数
        /// </summary>
        /// <param name="dbHelper"></param>
        /// <param name="Params"></param>
        /// <returns></returns>
        public static Hashtable GetBtypeYSYF(IDBHelper dbHelper, Hashtable Params, Config ConfigNum)
        {
            Hashtable htRet = new Hashtable();
            string sql = "";
            string bctypeid = "";
            string btypeid = "";

            string vchtype = Params.GetValue<string>("vchtype");

            OperationConfigService _OperationConfigService = new OperationConfigService();
            // The operation type derived from vchtype, together with the branch in bctypeid,
            // selects the branch parameters from which cboArrearsShow is read; parm carries 0 for
            // that key.
            int OperationType = VchServiceUtils_VchSet.GetOperationType(vchtype);

            Hashtable parm = new Hashtable();
            parm.Add("cboArrearsShow", 0);
            int cboArrearsShow = 0;

            // Without bctypeid2, the counterparty is btypeid directly. vchtype "34" and "6" take
            // the branch from bctypeid3 instead of bctypeid.
            if (string.IsNullOrEmpty(Params.GetValue<string>("bctypeid2", "")))
            {
                if ( vchtype== "34" || vchtype == "6")  //2023/05/23增加Vch列表可设置是否保存对账单位的欠款
                     bctypeid =Params.GetValue<string>("bctypeid3");
                else
                    bctypeid = Params.GetValue<string>("bctypeid");

                btypeid = Params.GetValue<string>("btypeid");

                // Only the presence of the OneByOne key matters, not its value. It forces the
                // single branch–unit query and skips the config read.
                if (Params.ContainsKey("OneByOne"))
                    cboArrearsShow = 0;
                else
                {
                    cboArrearsShow = _OperationConfigService.GetBranchParams(dbHelper, OperationType, parm, bctypeid).GetValue<int>("cboArrearsShow", 0);
                }
                if (cboArrearsShow == 1)
                {
                    // Summed form: totals for this unit across every non-deleted branch with
                    // sonnum = 0. With no matching rows, SUM yields NULL and ISNULL turns each
                    // column into 0, so one row still comes back.
                    sql = "select isnull(SUM(bb.artotal),0) as artotal,isnull(SUM(bb.artotal00),0) as artotal00,isnull(SUM(bb.aptotal),0) as aptotal ,isnull(SUM(bb.aptotal00),0) as aptotal00 from branchbtype bb(nolock), branch bc(nolock) where bb.btypeid='{0}' and bb.branchid=bc.branchid and bc.deleted=0 and bc.sonnum=0 ";
                    sql = string.Format(sql, SqlEscape(btypeid));
                }
                else
                {
                    // The single-pair form also returns iniover, which decides below whether the
                    // 00 columns are added.
                    sql = "select bb.branchid,bb.btypeid,isnull(bb.artotal,0) as artotal,isnull(bb.artotal00,0) as artotal00,isnull(bb.aptotal,0) as aptotal ,isnull(bb.aptotal00,0) as aptotal00,bc.iniover from branchbtype bb(nolock), branch bc(nolock) where bb.branchid='{0}' and bb.btypeid='{1}' and bb.branchid=bc.branchid and bc.deleted=0 and bc.sonnum=0";
                    sql = string.Format(sql, SqlEscape(bctypeid), SqlEscape(btypeid));
                }
            }
            else
            {
                // With bctypeid2 set, one id names a branch whose own BtypeId becomes the
                // counterparty. For 224 and 232 that is bctypeid2; otherwise it is bctypeid. The
                // other id is the branch whose config is read.
                if (vchtype == "224" || vchtype == "232")
                {
                    bctypeid = Params.GetValue<string>("bctypeid");
                    btypeid = Params.GetValue<string>("bctypeid2");
                }
                else
                {
                    bctypeid = Params.GetValue<string>("bctypeid2");
                    btypeid = Params.GetValue<string>("bctypeid");
                }

                if (Params.ContainsKey("OneByOne"))
                    cboArrearsShow = 0;
                else
                {
                    cboArrearsShow = _OperationConfigService.GetBranchParams(dbHelper, OperationType, parm, bctypeid).GetValue<int>("cboArrearsShow", 0);
                }
                sql = string.Format("Select BtypeId From Branch(nolock) Where BranchId='{0}' and deleted=0 and sonnum=0", SqlEscape(btypeid));
                DataRow dr = dbHelper.SelectFirstRow(sql);
                // If that branch is missing, deleted or has sonnum other than 0, the result is an
                // empty Hashtable with no artotal, aptotal or ysyftotal, so callers must check for
                // the keys.
                if (dr == null) return htRet;
                btypeid = dr["btypeid"].ToString();
                if (cboArrearsShow == 1)
                {
                    sql = "select isnull(SUM(bb.artotal),0) as artotal,isnull(SUM(bb.artotal00),0) as artotal00,isnull(SUM(bb.aptotal),0) as aptotal ,isnull(SUM(bb.aptotal00),0) as aptotal00 from branchbtype bb(nolock), branch bc(nolock) where {0} and bb.branchid=bc.branchid and bc.deleted=0 and bc.sonnum=0 ";
                    // Sum filter: a resolved BtypeId starting with 00004 sums that unit across
                    // branches; any other BtypeId sums all units of branch bctypeid.
                    sql = string.Format(sql, btypeid.StartsWith("00004") ? "bb.btypeid='" + SqlEscape(btypeid) + "'" : "bb.branchid='" + SqlEscape(bctypeid) + "'");
                }
                else
                {
                    sql = "select bb.branchid,bb.btypeid,isnull(bb.artotal,0) as artotal,isnull(bb.artotal00,0) as artotal00,isnull(bb.aptotal,0) as aptotal ,isnull(bb.aptotal00,0) as aptotal00,bc.iniover from branchbtype bb(nolock), branch bc(nolock) where bb.branchid='{0}' and bb.btypeid='{1}' and bb.branchid=bc.branchid and bc.deleted=0 and bc.sonnum=0";
                    // Pair order: for a BtypeId starting with 00004 or 00007, the query uses
                    // branch = bctypeid and unit = BtypeId. Otherwise the two swap: BtypeId
                    // 0000300001 gives branch 0000300001 and unit bctypeid.
                    sql = string.Format(sql, SqlEscape(btypeid.StartsWith("00004") || btypeid.StartsWith("00007") ? bctypeid : btypeid), SqlEscape(btypeid.StartsWith("00004") || btypeid.StartsWith("00007") ? btypeid : bctypeid));
                }
            }

            DataRow dRow = dbHelper.SelectFirstRow(sql);

            // With no row, both totals are 0. When iniover is 1, only artotal counts; otherwise
            // artotal00 is added, e.g. 100 + 20.5 = 120.5, before rounding to ConfigNum.Pub_Total
            // places. aptotal follows the same rule.
            decimal artotal = (dRow == null) ? 0.00M : (dRow.GetValue<int>("iniover", 1) == 1 ? NumberUtils.Round(dRow.GetValue<decimal>("artotal", 0.00M), ConfigNum.Pub_Total) : NumberUtils.Round(dRow.GetValue<decimal>("artotal", 0.00M) + dRow.GetValue<decimal>("artotal00", 0.00M), ConfigNum.Pub_Total)); //往来单位应收
            decimal aptotal = (dRow == null) ? 0.00M : (dRow.GetValue<int>("iniover", 1) == 1 ? NumberUtils.Round(dRow.GetValue<decimal>("aptotal", 0.00M), ConfigNum.Pub_Total) : NumberUtils.Round(dRow.GetValue<decimal>("aptotal", 0.00M) + dRow.GetValue<decimal>("aptotal00", 0.00M), ConfigNum.Pub_Total));//往来单位应付

            htRet.Add("artotal", artotal);
            htRet.Add("aptotal", aptotal);

            // The sign comes from vchtype: 1 gives aptotal − artotal and −1 gives artotal −
            // aptotal, so ar 300 and ap 120 give −180 or 180. 0 stores an int 0, and any other
            // value adds no ysyftotal key.
            switch (VchServiceUtils_VchSet.CheckVch_YSYFTotal(vchtype))
            {
                case 0:
                    htRet.Add("ysyftotal", 0);
                    break;
                case 1:
                    htRet.Add("ysyftotal", (aptotal - artotal));//累计应收 = 累计应付 -累计应收
                    break;
                case -1:
                    htRet.Add("ysyftotal", (artotal - aptotal));//累计应收 = 累计应收 -累计应付
                    break;
            }
            return htRet;
        }

        /// <summary>
        /// 取得下一个单据编号
        /// </summary>
        /// <param name="Param">
        /// 单据类型
        ///         vchtype
        /// 单据时间
        ///         date
        /// 单据机构
        ///         bctypeid
        ///</param>
        /// <returns></returns>
        public static string GetVchNumber(Hashtable Param, string UserHostAddress, IDBHelper dbHelper)
        {
            string number = "";
            // vchtype is read as an int and turned into text, then converted back to int for the
            // procedure parameter.
            string vchtype = Param.GetValue<int>("vchtype").ToString();
            if (string.IsNullOrEmpty(vchtype)) throw new Exception("取单据编号，参数未传入单据类型！");
            // The bill date is used only when the date key exists and CheckIsDate accepts it;
            // otherwise today is used. Both go through AppUtils.DateToStr, and an empty result
            // returns null instead of a number.
            string vchdate = (Param.ContainsKey("date")) && VchServiceUtils_BillCheck.CheckIsDate(Param["date"]) ? AppUtils.DateToStr(Param.GetValue<string>("date")) : AppUtils.DateToStr(System.DateTime.Today);

            if (string.IsNullOrEmpty(vchdate)) return null;

            List<DBParameter> parameterList = new List<DBParameter>();
            // 单据类型
            parameterList.Add(new DBParameter("VchType", Convert.ToInt32(vchtype), ParameterDirection.Input));
            // 单据日期
            parameterList.Add(new DBParameter("Date", vchdate, ParameterDirection.Input));
            // 机构ID
            parameterList.Add(new DBParameter("BranchId", Param.GetValue<string>("bctypeid", ""), ParameterDirection.Input));
            // PC机名
            parameterList.Add(new DBParameter("PCName", UserHostAddress, ParameterDirection.Input));
            // 是否必须不相同
            parameterList.Add(new DBParameter("IsMustNoSame", Param.GetValue<int>("ismustnosame", 0), ParameterDirection.Input));
            // 单据编号
            DBParameter Outpara = new DBParameter("Number", number, ParameterDirection.Output, SqlDbType.NVarChar, "", 200);
            parameterList.Add(Outpara);

            dbHelper.ExecuteProcedure("FN_VchNumber_Get", ref parameterList);
            number = Outpara.OutValue.ToString();
            return number;
        }
    }
}

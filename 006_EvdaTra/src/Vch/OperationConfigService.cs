/*
 * Maps screen-control option names to numbered sub-entries for a business type and reads each
 * entry's stored state for one branch. GetBranchParams asks GetConfigOrder for every name's
 * sub-number, runs one query on VchOperationCon with all of them, and writes each returned Stats
 * back under the matching name. Names without a stored row keep the caller's value, and an unknown
 * name throws before any query runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using EvdaTra.DB;
using EvdaTra.Common;

namespace EvdaTra.Vch
{
    public class OperationConfigService
    {
        //动态区分订单、销售、零售、库存 在操作配置表里面的订阅号 businessType（1:订单， 2:销售， 3:零售， 4:库存管理）
        private string GetConfigOrder(int businessType, string controlName)
        {
            // -1 is returned when businessType is outside 1 to 8, and it is also the table entry
            // for a control that a business type lacks; only "0" counts as not found.
            string value = "-1";
            if (businessType >= 1 && businessType <= 8)
            {
                List<Hashtable> list = new List<Hashtable>();
                // Each row below gives one value per key in this order, so the 21 keys and every
                // row's 21 values must stay aligned; row n serves businessType n, e.g. type 3 maps
                // cboQuickPrint to 101 and cboPriceTrack to -1.
                string[] keys = new string[] { "rdoList", "cboQuickPrint", "cboPrintAfterPost", "cboPriceTrack", "cboGZSDJRQBXYDQRQXT", "cboCanPrintAfterPost", "cboNullSizePrint", "MoreUnallowedSave", "LessUnallowedSave", "cboPtypeStock", "cboSaveToAudit", "cboAuditToStock", "cboPrintAfterDraft", "cboBillPtypeStock", "rbl_xyed", "cboPrintSkdBelow", "cboPrintFkdBelow", "cboArrearsShow", "cboAuditWriteStock", "cboWlStock", "cboWlQty" };
                //订单
                list.Add(AppUtils.CreateHashtable(keys, new object[] { "100", "101", "102", "103", "104", "105", "106", "107", "108", "109", "110","111", "112", "113", "114", "-1", "-1", "117", "-1", "-1","-1" }));
                //销售
                list.Add(AppUtils.CreateHashtable(keys, new object[] { "100", "101", "102", "103", "104", "105", "106", "107", "108", "109", "110", "111", "112", "113", "114", "-1", "-1", "117", "-1", "-1", "-1" }));
                //零售
                list.Add(AppUtils.CreateHashtable(keys, new object[] { "100", "101", "-1", "-1", "104", "105", "106", "-1", "-1", "109", "-1", "-1", "-1", "113", "-1", "-1", "-1", "-1", "-1", "-1", "-1" }));
                //库存
                list.Add(AppUtils.CreateHashtable(keys, new object[] { "100", "101", "102", "-1", "104", "105", "106", "107", "108", "109", "-1", "111", "112", "113", "-1", "-1", "-1", "-1", "-1","-1","-1" }));
                //预售订单
                list.Add(AppUtils.CreateHashtable(keys, new object[] { "100", "101", "102", "103", "104", "105", "106", "107", "108", "109", "110", "111", "112", "113", "114", "-1", "-1", "117", "-1", "-1", "-1" }));
                //批发日结
                list.Add(AppUtils.CreateHashtable(keys, new object[] { "-1", "101", "102", "-1", "104", "105", "-1", "-1", "-1", "-1", "-1", "-1", "112", "-1", "-1", "115", "116", "117", "-1", "-1", "-1" }));
                //综合日结
                list.Add(AppUtils.CreateHashtable(keys, new object[] { "-1", "101", "102", "-1", "104", "105", "-1", "-1", "-1", "-1", "-1", "-1", "112", "-1", "-1", "-1", "-1", "-1", "-1", "-1", "-1" }));
                //联营
                list.Add(AppUtils.CreateHashtable(keys, new object[] { "-1", "101", "102", "-1", "-1", "105", "-1", "-1", "-1", "-1", "110", "-1", "112", "-1", "-1", "-1", "-1", "-1", "118", "119", "120" }));
                // The "0" fallback, used for a name absent from keys, is what the check below
                // turns into an exception.
                value = NETExtendFun.GetValue<string>(list[businessType - 1], controlName, "0");
            }
            if (value.Equals("0"))
            {
                throw new Exception("此项配置不存在!");
            }
            return value;
        }
        public Hashtable GetBranchParams(IDBHelper db, int businessType, Hashtable list, string BranchId)
        {
            string In_Str = "";
            Hashtable tmpList = new Hashtable();

            foreach (string ctlKey in list.Keys)
            {
                string tmpStr = GetConfigOrder(businessType, ctlKey);
                tmpList.Add(ctlKey, tmpStr);
                In_Str += tmpStr + ",";
            }
            // Turns "100,101," into "100,101" for the IN list; every value comes from the tables
            // above, so the list holds only numbers.
            if (In_Str.EndsWith(",")) In_Str = In_Str.TrimEnd(',');
            // Doubling quotes keeps a BranchId such as a'b inside the quoted literal as a''b; null
            // becomes an empty id.
            string safeBranchId = (BranchId ?? "").Replace("'", "''");
            string strSql = string.Format("select SubNo,[Stats] from VchOperationCon where [type]={0} and SubNo in({1}) and BranchId='{2}'", businessType, In_Str, safeBranchId);
            DataTable dt = db.Query(strSql, null);
            foreach (DataRow r in dt.Rows)
            {
                string number = r["SubNo"].ToString();
                // tmpList, not list, holds each name's sub-number, and enumerating it leaves list
                // free to be written here; when several names share a sub-number such as -1, the
                // break hands the row to only the first one enumerated.
                foreach (string ctlKey in tmpList.Keys)
                {
                    if (number.Equals(NETExtendFun.GetValue<string>(tmpList, ctlKey)))
                    {
                        list[ctlKey] = r["Stats"].ToString();
                        break;
                    }
                }
            }
            // The caller's own Hashtable comes back, changed in place.
            return list;
        }
	}
}

/*
 * Looks up the operation rows that apply to a voucher type and branch, and picks one opid from
 * them. GetOperationInfos chooses an OpType from the voucher type and filters OperationInfo by
 * branch. It marks the row named in OperationBillConfig as isdefault and returns each row as a
 * Hashtable with lowercased column names. GetSupplyOpID takes the first row whose syscode is "BH",
 * and GetOperationDefaultValue takes the first row marked default. Both return 0 when the lookup
 * gives null or nothing matches.
 */
using EvdaTra.Common;
using EvdaTra.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;

namespace EvdaTra.Vch
{
    internal class VchServiceUtils_Config
    {
        #region --作业方式

        /// <summary>
        /// 取送货类型操作方式
        /// </summary>
        /// <param name="dbHelper"></param>
        /// <param name="vchtype"></param>
        /// <param name="branchid"></param>
        /// <returns></returns>
        public static int GetSupplyOpID(IDBHelper dbHelper, int vchtype, string branchid)
        {
            // Only types 11, 24, 34, 222 and 232 go on to the lookup; every other type returns 0
            // without a query.
            switch (vchtype)
            {
                case 11:
                case 24:
                case 34:
                case 222:
                case 232:
                    {
                         break;
                    }
                default:
                    {
                        return 0;
                    }
            }

            List<Hashtable> selectOpids = GetOperationInfos(vchtype, branchid, dbHelper);
            if (selectOpids == null)
            {
                return 0;
            }

            int opid = 0;
            // Rows arrive ordered by opid, so when several rows have syscode "BH" the lowest opid
            // wins.
            foreach (Hashtable hash in selectOpids)
            {
                if (hash.GetValue<string>("syscode") == "BH")
                {
                    opid = hash.GetValue<int>("opid");
                    break;
                }
            }

            return opid;
        }

        public static int GetOperationDefaultValue(IDBHelper dbHelper, int vchtype, string branchid)
        {
            int result = 0;

            List<Hashtable> selectOpids = GetOperationInfos(vchtype, branchid, dbHelper);
            if (selectOpids != null)
            {
                foreach (Hashtable hash in selectOpids)
                {
                    if (hash.GetValue<bool>("isdefault"))
                    {
                        result = hash.GetValue<int>("opid");
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 根据单据类型取得对应的OperationInfo表信息
        /// </summary>
        /// <param name="vchtype"></param>
        /// <param name="branchid"></param>
        /// <param name="dbHelper"></param>
        /// <returns></returns>
        public static List<Hashtable> GetOperationInfos(int vchtype, string branchid, IDBHelper dbHelper)
        {
            string strSql = "";
            // A null or empty branchid returns null before any query. So does a vchtype not listed
            // in the switch below, because strSql stays empty.
            if (string.IsNullOrEmpty(branchid)) return null;

            int optype = 0;
            switch (vchtype)
            {
                case 8:
                case 11:
                case 24:
                case 133:
                case 135:
                case 211:
                case 221:
                case 222:
                case 225:
                case 226:
                case 232:
                case 235:
                case 236:
                    {
                        strSql = "select * from OperationInfo where OpType=1 and IsDel=0 ";
                        optype = 1;
                        break;
                    }
                case 7:
                case 34:
                case 131:
                    {
                        strSql = "select * from OperationInfo where OpType=2 and IsDel=0";
                        optype = 2;
                        break;
                    }
                case -1:
                case 6:
                case 45:
                case 132:
                case 134:
                case 136:
                case 223:
                case 224:
                case 234:
                    {
                        strSql = "select * from OperationInfo where OpType=3 and IsDel=0";
                        optype = 3;
                        break;
                    }
                case 251:
                    {
                        strSql = "select * from OperationInfo where OpType=4 and IsDel=0";
                        optype = 4;
                        break;
                    }
                case 252:
                    {
                        strSql = "select * from OperationInfo where OpType=5 and IsDel=0";
                        optype = 5;
                        break;
                    }
                default:
                    break;
            }

            // This runs after the switch, so -1 keeps OpType 3 for the OperationInfo query while
            // the OperationBillConfig lookup below uses vchtype 24.
            if (vchtype == -1) vchtype = 24;
            if (string.IsNullOrEmpty(strSql)) return null;

            // Because && short-circuits, Substring runs only for types other than 234, 224, 223
            // and 136, and it then needs a branchid of at least five characters. The else branch
            // overwrites branchid, so the default lookup below also uses the replaced value as its
            // prefix.
            if (vchtype != 234 &&
                vchtype != 224 &&
                vchtype != 223 &&
                vchtype != 136 &&
                branchid.Substring(0, 5) == "00004")
            {
                strSql += string.Format(" and (branchid='' or branchid='{0}') order by opid", branchid.Replace("'", "''"));
            }
            else
            {
                branchid = "0000100001";
                strSql += " and branchid like '00001%' order by opid";
            }

            DataTable dt = dbHelper.Query(strSql, (List<DBParameter>)null);
            // An empty result gives null, which both pickers above treat like no match and turn
            // into 0.
            if (dt.Rows.Count == 0) return null;

            List<Hashtable> ret = new List<Hashtable>();
            // Only the first matching config row counts. Every OperationInfo row whose opid equals
            // its opid is flagged.
            DataRow opRow = dbHelper.SelectFirstRow(
                string.Format("select * from OperationBillConfig where vchtype={0} and branchid like '{1}%' and optype={2}",
                    vchtype, branchid.Replace("'", "''"), optype), null);
            // Without a configured default every row is still returned, with isdefault 0.
            foreach (DataRow row in dt.Rows)
            {
                // This writes into the DataTable itself, so OperationInfo must have an isdefault
                // column. Each row is reset to 0 before the check.
                row["isdefault"] = 0;
                if (opRow != null && row.GetValue<int>("opid") == opRow.GetValue<int>("opid"))//指定了默认值
                {
                    row["isdefault"] = 1;
                }

                Hashtable hash = new Hashtable();
                foreach (DataColumn dc in dt.Columns)
                {
                    // Lowercased keys let callers read "opid", "syscode" and "isdefault" whatever
                    // case the columns have.
                    hash[dc.ColumnName.ToLower()] = row[dc.ColumnName];
                }
                ret.Add(hash);
            }

            return ret;
        }

        #endregion --作业方式
    }
}

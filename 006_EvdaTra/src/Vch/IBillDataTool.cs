using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EvdaTra.DB;

namespace EvdaTra.Vch {
	/// <summary>
	/// 保存单据数据
	/// </summary>
	public abstract class IBillDataTool {

		#region Fields

		protected Config ConfigNum;
		protected bool IsJmOperator;

		protected String ShopName = "";
		protected String UserID = "";

		#endregion

		#region Properties
		/// <summary>
		/// 单据数据
		/// </summary>
		public virtual Hashtable _Bll {
			// These base properties all return null, so a caller must check for null on any table
			// a derived tool does not override.
			get {
				return null;
			}
		}

		/// <summary>
		/// 表值类型
		/// </summary>
		public virtual DataTable tvpBill {
			get {
				return null;
			}
		}

		/// <summary>
		/// 表值类型
		/// </summary>
		public virtual DataTable tvpBillData {
			get {
				return null;
			}
		}

		/// <summary>
		/// 表值类型
		/// </summary>
		public virtual DataTable tvpBillDataDetail {
			get {
				return null;
			}
		}

		/// <summary>
		/// 表值类型
		/// </summary>
		public virtual DataTable tvpMoneyBillA {
			get {
				return null;
			}
		}

		/// <summary>
		/// 表值类型
		/// </summary>
		public virtual DataTable tvpPtypeUniqueCode {
			get {
				return null;
			}
		}

		/// <summary>
		/// 表值类型
		/// </summary>
		public virtual DataTable tvpCarriageBill {
			get {
				return null;
			}
		}

		/// <summary>
		/// 将单据 转换成 dbType
		/// </summary>
		public virtual DataTable tvpDlyNdxOrder {
			get {
				return null;
			}
		}

		/// <summary>
		/// 将单据 转换成 dbType
		/// </summary>
		public virtual DataTable tvpBakDlyOrder {
			get {
				return null;
			}
		}

		/// <summary>
		/// 将单据 转换成 dbType
		/// </summary>
		public virtual DataTable tvpBakDlyOrderDetail {
			get {
				return null;
			}
		}

		/// <summary>
		/// 将单据 转换成 dbType
		/// </summary>
		public virtual DataTable tvpDlyNdxNtf {
			get {
				return null;
			}
		}

		/// <summary>
		/// 将单据 转换成 dbType
		/// </summary>
		public virtual DataTable tvpDlyNtf {
			get {
				return null;
			}
		}

		/// <summary>
		/// 将单据 转换成 dbType
		/// </summary>
		public virtual DataTable tvpDlyNtfDetail {
			get {
				return null;
			}
		}

		#endregion


		/// <summary>
		/// 获取数据库表字段
		/// </summary>
		/// <param name="in_strTableName">表名</param>
		/// <param name="in_strFields">字段</param>
		/// <param name="in_strWh">条件</param>
		/// <param name="in_dbHelper">数据库</param>
		/// <returns>字段值</returns>
		public Hashtable GetTableData(String in_strTableName, String in_strFields, String in_strWh, IDBHelper in_dbHelper) {

			Hashtable objTemp = new Hashtable();

			// in_strWh follows "where" exactly as given. An empty or null condition selects the
			// whole table.
			string strSql = string.Format("select {0} from {1} {2}", in_strFields, in_strTableName, string.IsNullOrEmpty(in_strWh) ? "" : "where " + in_strWh);

			DataTable dtTemp = in_dbHelper.Query(strSql, null);

			if (dtTemp.Rows.Count > 0) {
				// The whole in_strFields text is the single key, and only the first column of the
				// first row is kept. Fields "fullname,typeid" store one value under
				// "fullname,typeid". No rows gives an empty table.
				objTemp[in_strFields] = dtTemp.Rows[0][0];
			}
			return objTemp;
		}

		/// <summary>
		/// 获取一个值（优先从某一对象中获取值，如果没有，就从另一个人对象中获取值，如果有，就返回这个值，否则返回一个默认值）
		/// </summary>
		/// <param name="key">键</param>
		/// <param name="objFirst">第一个对象</param>
		/// <param name="objSecond">第二个对象</param>
		/// <param name="Default">默认值</param>
		public virtual T SaveBillDetail_GetValue<T>(string key, Hashtable objFirst, Hashtable objSecond, T Default) {
			// objFirst wins. A key that is present but null there falls through to objSecond. The
			// cast unboxes directly, so a stored int read as long throws.
			if (objFirst != null && objFirst.ContainsKey(key) && objFirst[key] != null) {
				return (T)objFirst[key];
			}
			else if (objSecond != null && objSecond.ContainsKey(key) && objSecond[key] != null) {
				return (T)objSecond[key];
			}
			return Default;
		}

		/// <summary>
		/// 获取客户资料的BranchID
		/// </summary>
		/// <param name="vchType">客户资料的VchType</param>
		public virtual string SaveBillDetail_Atype_GetBranchID(Hashtable Bill, Hashtable objSetValue, string vchType, IDBHelper dbHelper) {
			string strValue = "";
			// Types 222 and 234 take the branch from the stock row of ktypeid2. A missing row or a
			// NULL branchid gives an empty string. All other types read bctypeid directly.
			if (vchType == "222" || vchType == "234") {
				string strKTypID2 = SaveBillDetail_GetValue<string>("ktypeid2", objSetValue, Bill, "");
				List<DBParameter> cmdParams = new List<DBParameter>();
				cmdParams.Add(new DBParameter("typeid", strKTypID2));
				DataTable dt1 = dbHelper.Query("select top 1 branchid from stock where typeid=@typeid", cmdParams);
				if (dt1.Rows.Count > 0) {
					if (dt1.Rows[0]["branchid"] == DBNull.Value) {
						strValue = "";
					}
					else {
						strValue = dt1.Rows[0]["branchid"].ToString();
					}
				}
			}
			else
				strValue = SaveBillDetail_GetValue<string>("bctypeid", objSetValue, Bill, "");

			return strValue;
		}
	}
}

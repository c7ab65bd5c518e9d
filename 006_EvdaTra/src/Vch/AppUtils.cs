/*
 * Static helpers that read a name or a setting from the database through IDBHelper and format
 * numbers and dates. Each lookup reads only the first row it gets back. When no row comes back it
 * returns an empty string or the caller's default instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EvdaTra.DB;

namespace EvdaTra.Vch {
	class AppUtils {
		/// <summary>
		/// An empty TypeId returns "" without a query. A null branchid is sent as "".
		/// </summary>
		public static string GetAtypeFullName(string TypeId, String branchid, IDBHelper dbHelper) {
			String strSql = "";
			if (string.IsNullOrEmpty(TypeId)) {
				return "";
			}

			strSql = "select fullname from atype where typeid=@typeid and branchid=@branchid";
			List<DBParameter> cmdParams = new List<DBParameter>();
			cmdParams.Add(new DBParameter("typeid", TypeId));
			cmdParams.Add(new DBParameter("branchid", branchid ?? ""));
			DataTable dtTemp = dbHelper.Query(strSql, cmdParams);
			if (dtTemp.Rows.Count > 0) {
				return dtTemp.Rows[0]["fullname"].ToString();
			}
			else
				return "";
		}

		public static string GetBaseFullName(String dbName, string TypeId, IDBHelper db) {
			string strSql = "";

			dbName = dbName.ToLower();
			if (string.IsNullOrEmpty(TypeId)) {
				return "";
			}

			// The id 99999 in the stock or department tables gets a fixed label with no query.
			if (dbName == "stock" && TypeId == "99999") {
				return "代销仓库";
			}
			else if (dbName == "department" && TypeId == "99999") {
				return "其他部门";
			}

			// dbName is joined into the SQL as the table name, not passed as a parameter. Branch
			// rows are matched by branchid, other tables by typeid, and deleted rows are skipped.
			if (dbName == "branch") {
				strSql = "select fullname from " + dbName + " where deleted=0 and branchid=@typeid";
			}
			else {
				strSql = "select fullname from " + dbName + " where deleted=0 and  typeid=@typeid";
			}

			List<DBParameter> cmdParams = new List<DBParameter>();
			cmdParams.Add(new DBParameter("typeid", TypeId));
			DataTable dtTemp = db.Query(strSql, cmdParams);

			if (dtTemp.Rows.Count > 0) {
				DataRow row = dtTemp.Rows[0];
				// A record named 管理员 is shown as 全部经手人.
				if ((row["fullname"].ToString() == "管理员"))
					return "全部经手人";
				else
					return row["fullname"].ToString();
			}
			else
				return "";
		}

		public static string CheckUserConfig(IDBHelper dbHelper, string sysTable, string subName, string defaultValue) {
			string strSql = string.Empty;
			// The sysTable name is matched without regard to case. Each query names its column
			// value, so one read below serves all four tables. Any other name falls back to
			// UserConfig.
			if (sysTable.ToLower() == "sysdata")
				strSql = "SELECT SubValue AS Value FROM SysData WHERE SubName = @subname";
			else if (sysTable.ToLower() == "sysdata1")
				strSql = "SELECT SubValue AS Value FROM SysData1 WHERE SubName = @subname";
			else if (sysTable.ToLower() == "syscon")
				strSql = "select stats as value from syscon where [order]=@subname";
			else
				strSql = "SELECT Value FROM UserConfig WHERE ConfigName = @subname";
			string strValue;

			List<DBParameter> cmdParams = new List<DBParameter>();
			cmdParams.Add(new DBParameter("subname", subName));

			DataTable dt = dbHelper.Query(strSql, cmdParams);
			// If no row is found, defaultValue is returned. A row holding NULL gives "", because
			// DBNull converts to an empty string.
			if (dt.Rows.Count == 0)
				strValue = defaultValue;
			else
				strValue = dt.Rows[0]["value"].ToString();
			return strValue;
		}

		public static string FormatNumberZeroString(object number, string type, int zero, Config ConfigNum) {
			// Builds the .NET format "N" plus a count of decimals. For example, type "price" with
			// Pub_Price 2 gives "N2", so 1234.5 becomes 1,234.50 with the current culture's
			// separators. An unknown type uses zero.
			string strTemp = "N";
			switch (type) {
				case "qty":
					strTemp += Convert.ToString(ConfigNum.Pub_Qty);
					break;
				case "price":
					strTemp += Convert.ToString(ConfigNum.Pub_Price);
					break;
				case "total":
					strTemp += Convert.ToString(ConfigNum.Pub_Total);
					break;
				case "discount":
					strTemp += Convert.ToString(ConfigNum.Pub_Discount);
					break;
				case "tax":
					strTemp += Convert.ToString(ConfigNum.Pub_Tax);
					break;
				case "rate":
					strTemp += Convert.ToString(ConfigNum.Pub_Rate);
					break;
				case "unitrate":
					strTemp += Convert.ToString(ConfigNum.Pub_UnitRate);
					break;
				default:
					strTemp += Convert.ToString(zero);
					break;
			}
			return Convert.ToDecimal(number).ToString(strTemp);
		}

		public static int CheckSysCon(int Order, int defaultValue, IDBHelper dbHelper) {
			string strSql = string.Empty;

			// Order is written straight into the SQL text, so no parameters are sent.
			strSql = "SELECT stats FROM SysCon WHERE [Order]=" + Order.ToString();

			DataTable dt = dbHelper.Query(strSql, null);

			if (dt.Rows.Count == 0)
				return defaultValue;

			object objValue = dt.Rows[0]["stats"];
			// A missing row gives defaultValue, but a row whose stats is NULL gives 0.
			return objValue == DBNull.Value ? 0 : Convert.ToInt32(objValue);

		}

		public static String DateToStr(object date) {
			// A string is returned as it is. Any other value goes to the overload with no default,
			// where null also throws.
			if (date != null && date.GetType() == typeof(string)) {
				return date as String;
			}
			return DateToStr(date, null);
		}

		/// <summary>
		/// 获取一个定义格式的时间
		/// </summary>
		/// <param name="date">时间</param>
		/// <param name="defaultValue">如果date为null,反使用默认时间</param>
		/// <returns>格式化后的时间</returns>
		public static string DateToStr(object date, String defaultValue) {
			if (date == null && defaultValue != null) {
				return defaultValue;
			}

			// Without a default, null and every non-DateTime value throw. Dates are written as
			// zero-padded year-month-day.
			if (!(date is DateTime)) {
				throw new ArgumentOutOfRangeException("date");
			}

			return ((DateTime)date).ToString("yyyy-MM-dd");
		}

		/// <summary>
		/// 创建 HashTable 对象
		/// </summary>
		/// <param name="in_arrayKey">键</param>
		/// <param name="in_arrayValue">值</param>
		public static Hashtable CreateHashtable(String[] in_arrayKey, object[] in_arrayValue) {
			Hashtable hashtable = new Hashtable();
			// Keys and values are paired by index, so the value array must be at least as long as
			// the key array. With a repeated key, the later value wins.
			for (int i = 0; i < in_arrayKey.Length; i++) {
				hashtable[in_arrayKey[i]] = in_arrayValue[i];
			}
			return hashtable;
		}
	}
}

/*
 * Caches serialized DataTables per session, trying Memcached first when it is enabled and falling
 * back to the file store. Each table's sort, row filter and Memcached chunk count are kept in the
 * ASP.NET session under "ti_" plus the item ID. InitCacheInfo records a table's default-view
 * settings, DealCacheTable reapplies them to a table read back from a store, and MemcachedStore
 * keeps its chunk count in the same record.
 */
using System;
using System.Data;
using System.Diagnostics;
using Galbenia.Data;
using Galbenia.Logging;
using Galbenia.Serialization.Binary;
using System.Web;
using System.Web.SessionState;

namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// 序列化的数据表
	/// </summary>
	[Serializable]
	public sealed class _DataTableInfo
	{
		/// <summary>
		/// 排序表达式
		/// </summary>
		public string Sort;

		/// <summary>
		/// 行过滤表达式
		/// </summary>
		public string RowFilter;

		/// <summary>
		/// 分块数量
		/// </summary>
		public int ChunkCount;
	}

	/// <summary>
	/// 序列化的数据表的缓存
	/// </summary>
	internal sealed class DataTableCache
	{
		/// <summary>
		/// 数据表缓存信息键的前缀名，后跟 itemID (表中标识符)
		/// </summary>
		private const string TableInfoPrefix = "ti_";

		private bool isDebugging;

		private MemcachedStore memCache;
		private FileCacheStore fileCache;

		/// <summary>
		/// The Memcached store exists only when useMemCacheD is true; the file store always exists,
		/// so every operation can fall back to it.
		/// </summary>
		public DataTableCache(bool useMemCacheD, string cacheFilePath, bool isDebugging)
		{
			this.isDebugging = isDebugging;

			if (useMemCacheD)
			{
				memCache = new MemcachedStore(isDebugging);
			}
			fileCache = new FileCacheStore(cacheFilePath, isDebugging);
		}

		#region 用 CacheStore 执行具体操作

		#region Write 方法

		public void Write(string sessionID, string itemID, DataTable table, Stopwatch watch)
		{
			bool ok = false;

			if (memCache != null)
			{
				ok = memCache.Write(sessionID, itemID, table, watch);
			}
			// Reached when Memcached is off or its write returns false, so a failed Memcached
			// write lands on disk instead.
			if (!ok)
			{
				fileCache.Write(sessionID, itemID, table, watch);
			}
		}

		#endregion

		#region Read 方法

		public DataTable Read(string sessionID, string itemID, Stopwatch watch)
		{
			DataTable table = null;

			if (memCache != null)
			{
				table = memCache.Read(sessionID, itemID, watch);
			}
			// A Memcached miss, or Memcached being off, falls through to the file store; null
			// means neither store had the table.
			if (table == null)
			{
				table = fileCache.Read(sessionID, itemID, watch);
			}
			return table;
		}

		#endregion

		#region Remove 方法

		public void Remove(string sessionID, string itemID)
		{
			// Deletes from one store only: Memcached when it holds the item, otherwise the file
			// store. The session record is dropped either way.
			if (memCache != null && memCache.Exists(sessionID, itemID))
			{
				memCache.Remove(sessionID, itemID);
			}
			else
			{
				fileCache.Remove(sessionID, itemID);
			}
			RemoveTableInfo(itemID);
		}

		#endregion

		#region Clear 方法

		public void Clear(string sessionID)
		{
			if (memCache != null)
			{
				memCache.Clear(sessionID);
			}
			fileCache.Clear(sessionID);
		}

		#endregion

		#region Exists 方法

		public bool Exists(string sessionID, string itemID)
		{
			if (memCache != null && memCache.Exists(sessionID, itemID))
			{
				return true;
			}
			return fileCache.Exists(sessionID, itemID);
		}

		#endregion

		#region ClearAll 方法

		public void ClearAll()
		{
			if (memCache != null)
			{
				memCache.ClearAll();
			}
			fileCache.ClearAll();
		}

		#endregion

		#endregion

		#region 静态的辅助功能
		
		#region 公共静态的辅助方法

		public static string FormatCacheID(string sessionID, string itemID)
		{
			return string.Format("SessionID={0}，ItemID={1}", sessionID, itemID);
		}

		#endregion
		#region GetTableInfo 方法

		private static _DataTableInfo DoGetTableInfo(string itemID, bool create)
		{
			string name = TableInfoPrefix + itemID;
			HttpSessionState session = HttpContext.Current.Session;
			// Key example: item "orders" uses session key "ti_orders". Without a session, the find
			// path returns null and the create path throws.
			_DataTableInfo info = session != null ? (_DataTableInfo)session[name] : null;
			if (info == null)
			{
				if (create)
				{
					if (session == null)
					{
						throw new InvalidOperationException("找不到 Session");
					}

					info = new _DataTableInfo();
					session[name] = info;
				}
			}
			return info;
		}

		internal static void RemoveTableInfo(HttpSessionState session, string itemID)
		{
			if (session != null)
			{
				session.Remove(TableInfoPrefix + itemID);
			}
		}

		internal static void RemoveTableInfo(string itemID)
		{
			RemoveTableInfo(HttpContext.Current.Session, itemID);
		}

		/// <summary>
		/// 查找数据表缓存信息
		/// </summary>
		/// <param name="itemID">在表中的标识符</param>
		/// <returns>查到的信息，如果找不到则返回 null 引用(Nothing in Visual Basic)</returns>
		public static _DataTableInfo FindTableInfo(string itemID)
		{
			return DoGetTableInfo(itemID, false);
		}

		public static _DataTableInfo GetTableInfo(string itemID)
		{
			return DoGetTableInfo(itemID, true);
		}

		#endregion

		#region 对表加各种缓存信息的处理

		public static void InitCacheInfo(DataTable table)
		{
			HttpSessionState session = HttpContext.Current.Session;

			string tableName = table.TableName;

			// Nothing is recorded without a session or a table name. The record is keyed by
			// TableName, so DealCacheTable finds it only when given that name as the item ID.
			if (session == null || string.IsNullOrEmpty(tableName))
			{
				return;
			}

			DataView view = table.DefaultView;

			bool hasSort = (view != null) && !string.IsNullOrEmpty(view.Sort);
			bool hasRowFilter = (view != null) && !string.IsNullOrEmpty(view.RowFilter);

			_DataTableInfo info = GetTableInfo(tableName);
			if (hasSort)
			{
				info.Sort = view.Sort;
			}
			else
			{
				// An empty string stands for no sort, so a sort left by an earlier call is
				// cleared.
				info.Sort = "";
			}

			if (hasRowFilter)
			{
				info.RowFilter = view.RowFilter;
			}
			else
			{
				info.RowFilter = "";
			}
		}

		public static void DealCacheTable(DataTable table, string itemID)
		{
			_DataTableInfo info = FindTableInfo(itemID);
			bool hasSort = (info != null) && !string.IsNullOrEmpty(info.Sort);
			bool hasRowFilter = (info != null) && !string.IsNullOrEmpty(info.RowFilter);

			DataView view = table.DefaultView;
			// Only non-empty settings are applied; otherwise the view keeps its own sort and
			// filter.
			if (hasSort)
			{
				view.Sort = info.Sort;
			}
			if (hasRowFilter)
			{
				view.RowFilter = info.RowFilter;
			}
		}

		#endregion

		#endregion
	}
}

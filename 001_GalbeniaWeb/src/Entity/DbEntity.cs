/*
 * Maps entity objects to SQL through one DbHelper. Selects turn DataTable rows into new T
 * instances. Inserts and updates build SQL from the entity type's cached metadata and bind
 * property values as named parameters. Each write runs in the same order: resolve metadata, choose
 * field names, build the SQL, add parameters to the shared DbHelper, then execute. A fields array
 * picks the columns, or excludes them when ignore is set, and null means every mapped column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Xml.Serialization;
using Galbenia.Web.Entity.Internal;
using Galbenia.Web.Script;

namespace Galbenia.Web.Entity
{
	public class DbEntity
	{
		private DbHelper db;

		/// <summary>
		/// Rejects a null helper, so the other methods can use db without checking it.
		/// </summary>
		public DbEntity(DbHelper db)
		{
			if (db == null) {
				throw new ArgumentNullException("db");
			}
			this.db = db;
		}

		public DbHelper DbHelper
		{
			get { return db; }
		}

		public T SelectFirst<T>(string sql) where T : class, new()
		{
			// A null table or zero rows gives null rather than an exception, and only the first
			// row is mapped.
			DataTable t = DbHelper.ExecuteSQL(sql);
			if (t == null || t.Rows.Count == 0)
			{
				return null;
			}
			DataRow row = t.Rows[0];
			return row.ToEntity<T>();
		}

		public IList<T> Select<T>(string sql) where T : class, new()
		{
			// The cast selects the IHashObject overload for the null parameter set.
			return Select<T>(sql, (IHashObject)null);
		}
		public IList<T> Select<T>(string sql, IHashObject paramValues) where T : class, new()
		{
			DataTable t = DbHelper.ExecuteSQL(sql, paramValues);
			return t.ToEntities<T>();
		}

		public IList<T> Select<T>(string sql, IDictionary<string, object> paramValues) where T : class, new()
		{
			DataTable t = DbHelper.ExecuteSQL(sql, paramValues);
			return t.ToEntities<T>();
		}

		public int Insert(object entity)
		{
			return Insert(entity, null);
		}

		public int Insert(object entity, string[] fields, bool ignore = false)
		{
			EntityMetadata tableData = GetEntityMetadata(entity);

			var fieldNames = GetFieldNames(tableData, fields, null, ignore);
			string sql = SqlHelper.BuildInsertSql(tableData.TableName, fieldNames.ToArray());
			// Parameters are added to the shared DbHelper before the statement runs, so binding
			// has to come before ExecuteNonQuerySQL.
			BindParameters(entity, tableData, fieldNames);
			return db.ExecuteNonQuerySQL(sql);
		}
		public int BatchInsert<T>(IList<T> list, int batchSize = 10000) where T : class, new()
		{
			return BatchInsert(list, batchSize, null);
		}
		public int BatchInsert<T>(IList<T> list, string[] fields, bool ignore = false) where T : class, new()
		{
			return BatchInsert(list, list.Count, fields, ignore);
		}
		/// <summary>
		/// Inserts one entity at a time through Insert and returns list.Count, not the sum of
		/// affected rows; a null list throws at list.Count.
		/// </summary>
		public int BatchInsert<T>(IList<T> list, int batchSize, string[] fields, bool ignore = false) where T : class, new()
		{
			for (int i = 0; i < list.Count; i++)
			{
				T entity = list[i];
				Insert(entity, fields, ignore);
			}
			return list.Count;
		}

		public int Update(object entity, string keyField)
		{
			return Update(entity, keyField, null);
		}

		public int Update(object entity, string keyField, string[] fields, bool ignore = false)
		{
			// Null or empty key names are rejected before any metadata work.
			if (string.IsNullOrEmpty(keyField))
			{
				throw new ArgumentNullException(string.Format("keyField参数不能处理为null"));
			}
			return Update(entity, new string[] { keyField }, fields, ignore);
		}

		public int Update(object entity, string[] keyFieldNames)
		{
			return Update(entity, keyFieldNames, null);
		}

		//fields 为需要操作对象属性值
		//ignore为true 则fields为忽略指定属性，为false 则fields 为指定属性
		public int Update(object entity, string[] keyFieldNames, string[] fields, bool ignore = false)
		{
			if (keyFieldNames == null)
			{
				throw new ArgumentNullException(string.Format("keyFieldNames参数不能处理为null"));
			}

			EntityMetadata tableData = GetEntityMetadata(entity);
			// Key fields are passed so that when fields lists the columns to set, the keys are
			// appended and bound as parameters too.
			var fieldNames = GetFieldNames(tableData, fields, keyFieldNames, ignore);
			string sql = SqlHelper.BuildUpdateSql(tableData.TableName, keyFieldNames, fieldNames.ToArray());
			BindParameters(entity, tableData, fieldNames);
			return db.ExecuteNonQuerySQL(sql);
		}

		//为自定义更新SQL方式绑定参数提供帮助
		public void BindParameters(object entity)
		{
			BindParameters(entity, null);
		}

		/// <summary>
		/// Adds parameters only; nothing is executed here.
		/// </summary>
		public void BindParameters(object entity, string[] fields, bool ignore = false)
		{
			var tableData = GetEntityMetadata(entity);
			var fieldNames = GetFieldNames(tableData, fields, null, ignore);
			BindParameters(entity, tableData, fieldNames);
		}

		private void BindParameters(object entity, EntityMetadata tableData, List<string> fieldNames)
		{
			foreach (string fieldName in fieldNames)
			{
				// A property without a public getter is bound as DBNull.Value instead of being
				// read.
				PropertyInfo pinfo = tableData.GetPropertyMeta(fieldName).PropertyInfo;
				MethodInfo methodInfo = pinfo.GetGetMethod();
				if (methodInfo == null)
				{
					db.AddParameter(fieldName, DBNull.Value);
					continue;
				}
				object value = methodInfo.Invoke(entity, null);
				db.AddParameter(fieldName, value);
			}
		}

		/// <summary>
		/// Example: fields {"Name"}, keys {"Id"}, ignore false gives {"Name","Id"}; with ignore
		/// true and fields {"Memo"}, every mapped column except Memo, and names not in the list are
		/// skipped by Remove.
		/// </summary>
		private static List<string> GetFieldNames(EntityMetadata table, string[] fields, string[] keyFields, bool ignore = false)
		{
			List<string> dbFields = table.DbFieldNames;

			if (fields == null)
			{
				return dbFields;
			}

			List<string> fieldNames;
			if (ignore)
			{
				fieldNames = new List<string>(dbFields);
				foreach (var field in fields)
				{
					fieldNames.Remove(field);
				}
			}
			else
			{
				fieldNames = new List<string>(fields);
				if (keyFields != null && keyFields.Length > 0)
				{
					fieldNames.AddRange(keyFields);
				}
			}
			return fieldNames;
		}

		private EntityMetadata GetEntityMetadata(object entity)
		{
			if (entity == null)
			{
				throw new InvalidOperationException(string.Format("DbEntity不能处理为null的实体."));
			}

			var type = entity.GetType();

			// Type.IsPublic is false for nested types, so even a public nested class is rejected.
			if (!type.IsClass || !type.IsPublic)
			{
				throw new InvalidOperationException(string.Format("DbEntity不能处理非class实体对象."));
			}

			EntityMetadata table = EntityMetadataCache.GetEntityMetadata(type);
			// A type whose metadata has no table name fails here, whichever operation called in.
			if (string.IsNullOrEmpty(table.TableName))
			{
				throw new InvalidOperationException(string.Format("DbEntity.Insert插入的对象{0}缺少EntityClassAttribute(TableName = ?)特性.", table.EntityType.FullName));
			}
			return table;
		}
	}
}

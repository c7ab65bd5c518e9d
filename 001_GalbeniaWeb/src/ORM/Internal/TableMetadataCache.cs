/*
 * Builds ORM table metadata for an entity type by reflection and caches it. The metadata holds the
 * table name, one field per public property of the type and of each interface it implements, at
 * most one primary key, and one-to-one, one-to-many and copy relations, each resolved to the
 * related table's metadata. GetTableMetadata builds under a lock. During one build, relationCache
 * holds every table created so far, so relation targets reached recursively reuse them; it is
 * cleared when the next build starts.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace Galbenia.Web.ORM.Internal
{
	/// <summary>
	/// 包含“表信息”的缓存。
	/// 之所以要有缓存，是因为对于每一个类型，只执行一次反射就足够了
	/// </summary>
	internal static class TableMetadataCache
	{
		/// <summary>
		/// The lookup and the build run under one lock, so each type is built once.
		/// </summary>
		public static TableMetadata GetTableMetadata(Type entityType)
		{
			TableMetadata tableMetadata;
			// Both dictionaries are static and shared by all threads. Holding the lock on cache
			// through the whole recursive build also serializes every use of relationCache, which
			// is only touched from inside this block.
			lock (cache)
			{
				// 避免发生另一线程已经插入相同 entityType 对象的情况
				if (cache.TryGetValue(entityType, out tableMetadata))
				{
					return tableMetadata;
				}

				// 在初始化表的时候，进入了递归调用时才有意义
				relationCache.Clear();

				tableMetadata = DoGetTableMetadata(entityType);
				// InitFieldsCache runs only after the requested type and every table it relates to
				// have been built, and before the metadata becomes visible in cache.
				tableMetadata.InitFieldsCache();
				// Only the requested type is stored here. Related tables built during the
				// recursion stay in relationCache, so asking for one of them directly later builds
				// it again.
				cache.Add(entityType, tableMetadata);
			}
			return tableMetadata;
		}

		#region 初始化表的元数据信息（TableMetaData）

		private static TableMetadata DoGetTableMetadata(Type entityType)
		{
			TableMetadata tableMetadata = new TableMetadata();
			tableMetadata.EntityType = entityType;
			tableMetadata.Fields = new FieldMetadataCollection();

			string tableName = GetTableName(entityType.Name);

			#region 处理“表”的属性

			// Only the first TableAttribute found, inherited ones included, is used. A non-empty
			// TableName is lowercased, and IsCached stays at its default when the type has no such
			// attribute.
			object[] attributes = entityType.GetCustomAttributes(typeof(TableAttribute), true);
			if (attributes.Length > 0)
			{
				TableAttribute attribute = (TableAttribute)attributes[0];
				if (!string.IsNullOrEmpty(attribute.TableName))
				{
					tableName = attribute.TableName.ToLower();
				}
				tableMetadata.IsCached = attribute.IsCached;
			}

			#endregion

			tableMetadata.TableName = tableName;
			// Registered before any field is read, so a relation leading back to this type (a
			// self-reference or a cycle) finds this partly filled metadata instead of recursing
			// without end.
			relationCache.Add(entityType, tableMetadata);

			InitFieldsInfo(entityType, tableMetadata);

			// 继续处理接口
			Type[] interfaces = entityType.GetInterfaces();
			// Interface properties become further fields of the same table, so a property declared
			// by both the class and an interface is added from each.
			foreach (Type type in interfaces)
			{
				// 顺便也初始化这个类型里的字段和属性
				InitFieldsInfo(type, tableMetadata);
			}

			return tableMetadata;
		}

		private static string GetTableName(string entityName)
		{
			string name = entityName;
			if (entityName[0] == 'I' && entityName.Length >= 2 && char.IsUpper(entityName[1]))
			{
				// 删除第一个接口的“I”
				name = entityName.Substring(1);
			}

			return name.ToLower();
		}

		private static void InitFieldsInfo(Type entityType, TableMetadata tableMetaData)
		{
			// Every public property becomes a field. The column name is the lowercased property
			// name, e.g. UserName gives username, unless the FieldAttribute sets a non-empty
			// FieldName.
			foreach (PropertyInfo property in entityType.GetProperties())
			{
				string propertyName = property.Name;
				string fieldName = propertyName.ToLower();
				FieldKind kind = FieldKind.Normal;

				#region 处理“属性” 的特性 (FieldAttribute 及其子类)
				object[] attributes = property.GetCustomAttributes(typeof(FieldAttribute), true);
				FieldAttribute fieldAttr = null;
				PrimaryKeyAttribute primaryKeyAttr = null;
				OneToOneAttribute oneToOneAttr = null;
				OneToManyAttribute oneToManyAttr = null;
				OneToOneCopyAttribute oneToOneCopyAttr = null;

				if (attributes.Length > 0)
				{
					// Only the first FieldAttribute is read. The type tests below run in turn and
					// the last match sets the kind, so an attribute deriving from several of these
					// classes gets the kind tested last.
					fieldAttr = (FieldAttribute)attributes[0];

					primaryKeyAttr = fieldAttr as PrimaryKeyAttribute;
					if (primaryKeyAttr != null)
					{
						kind = FieldKind.PrimaryKey;
					}

					oneToOneAttr = fieldAttr as OneToOneAttribute;
					if (oneToOneAttr != null)
					{
						kind = FieldKind.OneToOne;
					}

					oneToManyAttr = fieldAttr as OneToManyAttribute;
					if (oneToManyAttr != null)
					{
						kind = FieldKind.OneToMany;
					}

					oneToOneCopyAttr = fieldAttr as OneToOneCopyAttribute;
					if (oneToOneCopyAttr != null)
					{
						kind = FieldKind.OneToOneCopy;
					}

					if (!string.IsNullOrEmpty(fieldAttr.FieldName))
					{
						fieldName = fieldAttr.FieldName.ToLower();
					}
				}
				#endregion

				FieldMetadata tableFieldDef = new FieldMetadata();

				tableFieldDef.FieldName = fieldName;
				tableFieldDef.PropertyName = propertyName;
				tableFieldDef.PropertyType = property.PropertyType;
				tableFieldDef.FieldKind = kind;

				tableMetaData.Fields.Add(tableFieldDef);

				#region 根据建立数据表、修改数据表的需要，初始化表定义对象（根据需要添加相关属性）
				if (fieldAttr is DbIgnoreAttribute)
				{
					tableFieldDef.IsDbIgnore = true;
				}

				if (kind == FieldKind.PrimaryKey)
				{
					if (tableMetaData.PrimaryKeyField != null)
					{
						throw new InvalidOperationException(string.Format("表 {0} 不能设多个主关键字", tableMetaData.TableName));
					}
					tableFieldDef.IsCuid = primaryKeyAttr.IsCuid;
					tableMetaData.PrimaryKeyField = tableFieldDef;
				}
				else if (kind == FieldKind.OneToOne)
				{
					InitFieldMetadataForeignProperty(tableFieldDef, property.PropertyType, oneToOneAttr.ForeignKey);
				}
				else if (kind == FieldKind.OneToMany)
				{
					if (property.PropertyType.IsGenericType)
					{
						Type[] genericTypes = property.PropertyType.GetGenericArguments();
						// The first generic argument is the detail type, e.g. a List<Order>
						// property links to Order's table.
						InitFieldMetadataForeignProperty(tableFieldDef, genericTypes[0], oneToManyAttr.DetailKey);
					}
					else
					{
						throw new InvalidOperationException(string.Format("属性 {0}.{1} 为一对多关系，类型要求是泛型", entityType.Name, property.Name));
					}
				}
				else if (kind == FieldKind.OneToOneCopy)
				{
					tableFieldDef.CopyFieldName = oneToOneCopyAttr.CopyFieldName.ToLower();
					InitFieldMetadataForeignProperty(tableFieldDef, oneToOneCopyAttr.ForeignType, oneToOneCopyAttr.ForeignKey);
				}
				#endregion
			}
		}

		private static void InitFieldMetadataForeignProperty(FieldMetadata fieldMetadata, Type type, string key)
		{
			TableMetadata tableMetadata;
			// Reuses a table already built in this top-level call; otherwise it builds one
			// recursively, which also registers it in relationCache.
			if (!relationCache.TryGetValue(type, out tableMetadata))
			{
				// 如果外键的类型未初始化则递归初始化
				tableMetadata = DoGetTableMetadata(type);
			}
			tableMetadata.InitFieldsCache();
			
			fieldMetadata.ForeignTable = tableMetadata;
			// A non-empty key is looked up as a property name on the foreign table. Without a key,
			// the foreign primary key is used, and it must exist.
			if (!string.IsNullOrEmpty(key))
			{
				fieldMetadata.ForeignField = fieldMetadata.ForeignTable.GetFieldByPropertyName(key);
			}
			else
			{
				fieldMetadata.ForeignTable.MustHavePrimaryKey();
				fieldMetadata.ForeignField = fieldMetadata.ForeignTable.PrimaryKeyField;
			}
		}

		#endregion

		private static IDictionary<Type, TableMetadata> cache = new Dictionary<Type, TableMetadata>();
		private static IDictionary<Type, TableMetadata> relationCache = new Dictionary<Type, TableMetadata>();
	}
}

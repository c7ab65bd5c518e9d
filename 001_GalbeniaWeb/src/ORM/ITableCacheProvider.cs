/*
 * Contract returning a record as an IHashObject given a table name and a key value.
 */
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.ORM.Internal;
using Galbenia.Web.Script;

namespace Galbenia.Web.ORM
{
	public interface ITableCacheProvider
	{
		IHashObject GetRecord(string tableName, object keyValue);
	}
}

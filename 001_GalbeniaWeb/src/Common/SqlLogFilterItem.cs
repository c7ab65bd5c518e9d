/*
 * Carries one SQL statement and its database server name to an ISqlLogFilter, which decides
 * whether it is logged.
 */
namespace Galbenia.Web.Common
{
    public class SqlLogFilterItem
    {
        public SqlLogFilterItem(string sql, string dbServer)
        {
            this.Sql = sql;
            this.DbServer = dbServer;
        }

        public string Sql;
        public string DbServer;
    }
}

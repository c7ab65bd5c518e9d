/*
 * Plain holder for an application key, company name and connection string, with no logic.
 */
using System.Data.SqlClient;


namespace ConfigGuide.Entity
{
    public class DBConnection
    {
        public string AppKey { get; set; }
        public string CompanyName { get; set; }
        public string ConnectionString { get; set; }
    }
}

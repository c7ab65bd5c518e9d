/*
 * Holds a company's app key, its name and a database connection string.
 */
namespace DataConfig.Entity
{
    public class DBConnection
    {
        public string AppKey { get; set; }
        public string CompanyName { get; set; }
        public string ConnectionString { get; set; }
    }
}

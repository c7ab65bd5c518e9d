/*
 * Pairs a Name with a Database name, both set through the constructor.
 */
namespace DataConfig.Entity
{
    public class ZhangTaoEntity
    {
        public ZhangTaoEntity(string name, string database)
        {
            Name = name;
            Database = database;
        }

        public string Name { get; set; }
        public string Database { get; set; }
    }
}

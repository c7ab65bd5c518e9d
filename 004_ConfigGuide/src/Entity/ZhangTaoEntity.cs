/*
 * Pairs a display name with a database name; the handlers return lists of these and take one in
 * Check.
 */
namespace ConfigGuide.Entity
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

using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;

namespace Galbenia.Web.Tests
{
    /// <summary>A paged data source over rows in memory, as a site derives one from PagerDataSource.</summary>
    public class ListSource : PagerDataSource
    {
        private readonly List<HashObject> rows;
        public ListSource(IEnumerable<HashObject> rows) { this.rows = rows.ToList(); }
        public override object GetItemList(int first, int count) { return rows.Skip(first).Take(count < 0 ? rows.Count : count).ToList(); }
        public override int GetItemCount() { return rows.Count; }
        public override void InvalidateCache() { }
    }
}

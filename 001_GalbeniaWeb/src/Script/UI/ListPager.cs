/*
 * Pager for a ListView: it sets the client pager type to ListPager and sends the maximum page size
 * and, when a data source is bound, its item count.
 */
namespace Galbenia.Web.Script.UI
{
    public class ListPager : PagerBase
    {
        public ListPager()
        {
            cPager = "ListPager";
        }

        /// <summary>
        /// Shares the owner tag's Context and Root so it renders as part of the same page.
        /// </summary>
        public ListPager( ITag owner )
            : this()
        {
            Context = owner.Context;
            Root = owner.Root;
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty( "maxPageSize", MaxPageSize, 0 );
            if ( DataSource != null ) AddScriptProperty( "itemCount", GetDataSourceItemCount(), 0 );
        }
    }
}

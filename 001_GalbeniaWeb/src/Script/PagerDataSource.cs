using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Ajax.Serialization;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Base of the paged data sources: the state the pager keeps (session, pager id, page URL,
    /// reporting) and the conversion of the client's query parameters to the source's own type.
    /// </summary>
    [Serializable]
    public abstract partial class PagerDataSource : IPagerDataSource
    {
        [NonSerialized]
        private IObjectConverter objectConverter;

        public abstract object GetItemList(int first, int count);

        public abstract int GetItemCount();

        public abstract void InvalidateCache();

        public virtual void SetQueryParams(IHashObject queryParams)
        {
        }

        public string SessionID { get; set; }
        public string PagerId { get; set; }
        public string PageUrl { get; set; }
        public bool IsReporting { get; set; }
        public bool RealRowItemCount { get; set; }

        /// <summary>The converter (with validation) the pager gives for the next query parameters.</summary>
        public void SetObjectConverter(IObjectConverter converter)
        {
            objectConverter = converter;
        }

        protected T ConvertToType<T>(IHashObject queryParams)
        {
            if (objectConverter != null)
            {
                return (T)objectConverter.ConvertObjectToType(queryParams, typeof(T));
            }
            return (T)ObjectConverter.ConvertObjectToType(queryParams, typeof(T), JavaScriptSerializer.CreateInstance(), null);
        }
    }
}

/*
 * Typed page whose params object is created at construction and later replaced by converting an
 * incoming dictionary to T.
 */
using Galbenia.Web.Ajax;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Galbenia.Web.Script.Content;

namespace Galbenia.Web.Script
{
	public class Page<T> : Page where T:new()
	{
		protected T pageParams;

		public Page() : base()
		{
			// Value types keep default(T) and reference types get new T(), so the field never
			// starts out null.
			this.pageParams = (default(T) != null) ? default(T) : new T();
		}

		public override void SetPageParams(IDictionary<string, object> pageParams)
		{
			this.pageParams = ConvertToType<T>(pageParams);
		}
	}
}

/*
 * Looks up a request value by name, preferring requestParams and falling back to the query string.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

namespace Galbenia.Web.Script
{
	public class RequestParams
	{
		private NameValueCollection queryString;
		private IDictionary<string, object> requestParams;

		internal RequestParams(NameValueCollection queryString, IDictionary<string, object> requestParams)
		{
			this.queryString = queryString;
			this.requestParams = requestParams;
		}

		public string this[string name]
		{
			get
			{
				// A key in the dictionary wins even when its value is null, and a non-string value
				// makes the cast throw.
				if (requestParams != null && requestParams.ContainsKey(name)) {
					return (string)requestParams[name];
				}
				return queryString[name];
			}
		}
	}
}

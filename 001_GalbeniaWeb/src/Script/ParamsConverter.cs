/*
 * Converts a loose object to a target type with ObjectConverter, then validates the result with
 * ValidationManager under the given parameter name. A failed check throws an Exception whose
 * message names the parameter and lists the results.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Validation;

namespace Galbenia.Web.Script
{
	internal class ParamsConverter : IObjectConverter
	{
		private JavaScriptSerializer serializer;
		private string parameterName;

		internal ParamsConverter(JavaScriptSerializer serializer, string parameterName)
		{
			this.serializer = serializer;
			this.parameterName = parameterName;
		}

		public object ConvertObjectToType(object o, Type type)
		{
			object value = Galbenia.Web.Ajax.Serialization.ObjectConverter.ConvertObjectToType(o, type, serializer, "");
			// Dictionary targets skip validation.
			if (type != typeof(IDictionary<string, object>)) {
				var results = new ValidationResults();
				ValidationManager.Validate(type, value, parameterName, results);
				if (!results.IsValid) {
					throw new Exception(string.Format("查询参数“{0}”验证失败：\n{1}", parameterName, results.ToString()));
				}
			}
			return value;
		}
	}
}

/*
 * Reports a tag that lacks a required attribute; the Chinese message names the attribute, which is
 * also kept for callers.
 */
using System;

namespace Galbenia.Web.Script {

	public class MissingAttributeException : ScriptTagException {
		private String missingAttribute;
		public MissingAttributeException(String missingAttribute) : 
			base("这个标签必须有“" + missingAttribute + "”属性") {
			this.missingAttribute = missingAttribute;
		}

		public String MissingAttribute {
			get { return missingAttribute; }
		}
	}
}

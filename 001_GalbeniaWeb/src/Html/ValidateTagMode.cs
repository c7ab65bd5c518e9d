/*
 * Four tag validation modes; Default is the last member, value 3, not the zero value.
 */
using System.Diagnostics.CodeAnalysis;

namespace Galbenia.Web.Html
{
	public enum ValidateTagMode
	{
		Error,

		Filter,

		Escape,

		Default
	}
}

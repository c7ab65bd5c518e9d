/*
 * Data filter kinds: Like, Range, Equals and Expression, with Like as the zero value.
 */
using System;
using Galbenia.Web.Script;

namespace Galbenia.Web.Script
{
	public enum DataFilterType
	{
		Like,
		Range,
		Equals,
		Expression
	}
}

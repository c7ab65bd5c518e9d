/*
 * Value data types, with Unknown as the zero and default member.
 */
using System;

namespace Galbenia.Web.Script
{
	public enum DataType
	{
		Unknown,
		String,
		Number,
		DateTime
	}
}

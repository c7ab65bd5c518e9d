/*
 * Internal contract that takes client grid info as an IHashObject and returns another IHashObject.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Ajax
{
	interface IGridInfoProcessor
	{
		IHashObject ProcessGridInfo(IHashObject clientInfo);
	}
}

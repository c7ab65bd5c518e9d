/*
 * Internal contract that loads and returns an Assembly given its assembly name.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Web;
using Galbenia.Web.Script;

namespace Galbenia.Web.Handlers
{
	interface IAssemblyLoader
	{
		Assembly Load(string assemblyName);
	}
}

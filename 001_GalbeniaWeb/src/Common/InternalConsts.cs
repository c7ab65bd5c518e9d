/*
 * Shared internal constants: an output buffer size, the run-params key, and debug names whose key
 * forms add the double-underscore prefix, so DebugSqlKey is "__DebugSql".
 */
namespace Galbenia.Web.Common
{
	internal static class InternalConsts
	{
		internal const int OutputBufferSize = 65536;
		internal const string RunParamsKey = "__RunParams";
		/// <summary>前导下划线前缀。表示内部key</summary>
		private const string KeyPrefix = "__";

		public const string DebugHtml = "DebugHtml";
		public const string DebugJs = "DebugJs";
		public const string DebugJsKey = KeyPrefix + DebugJs;
		public const string DebugSql = "DebugSql";
		public const string DebugSqlKey = KeyPrefix + DebugSql;
		public const string NoLogSqlKey = KeyPrefix + "NoLogSql";
	}
}

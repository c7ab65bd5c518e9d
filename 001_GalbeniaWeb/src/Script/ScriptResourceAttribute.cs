/*
 * Assembly-level attribute, which may be applied more than once, that pairs a script path with a
 * binary path and exposes both strings read-only.
 */
using System;

namespace Galbenia.Web.Script
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	public sealed class ScriptResourceAttribute : Attribute
	{
		private string scriptPath;
		private string binaryPath;

		public ScriptResourceAttribute(string scriptPath, string binaryPath) 
		{
			this.scriptPath = scriptPath;
			this.binaryPath = binaryPath;
		}

		public string ScriptPath 
		{
			get { return scriptPath; }
		}

		public string BinaryPath 
		{
			get { return binaryPath; }
		}
	}
}

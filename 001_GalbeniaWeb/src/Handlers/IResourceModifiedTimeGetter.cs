/*
 * Contract for obtaining a resource's modification time as a DateTime from an assembly name and a
 * path.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Galbenia.Security;
using Galbenia.Text;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using Galbenia.Web.Handler;
using System.Collections.Concurrent;
using Galbenia.Common;
using Galbenia.Web.Ajax;
using System.Diagnostics.CodeAnalysis;

namespace Galbenia.Web.Handlers
{
	interface IResourceModifiedTimeGetter
	{
		DateTime GetResourceModifiedTime(string assemblyName, string path);
	}
}

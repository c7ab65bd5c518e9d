using Galbenia.Logging;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>Base of the session table stores: debug messages go to the log only when debugging.</summary>
    internal abstract class CacheStoreBase
    {
        protected readonly bool isDebugging;

        protected CacheStoreBase(bool isDebugging)
        {
            this.isDebugging = isDebugging;
        }

        protected void DebugInfo(string format, params object[] args)
        {
            if (isDebugging)
            {
                Log.Info(string.Format(format, args));
            }
        }

        protected void DebugWarn(string format, params object[] args)
        {
            if (isDebugging)
            {
                Log.Warn(string.Format(format, args));
            }
        }
    }
}

using Newtonsoft.Json;

namespace Galbenia.Logging
{
    public static partial class Log
    {
        /// <summary>Logs a record (e.g. an anonymous object) as its JSON text.</summary>
        public static void Error(object message)
        {
            Error(message as string ?? JsonConvert.SerializeObject(message));
        }
    }
}

using System.Web.SessionState;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// The skin a user chose, kept in the session.
    /// </summary>
    public static class UserSkinInfo
    {
        internal const string SessionKey = "__SkinName";

        /// <summary>Null when the user chose none (or there is no session).</summary>
        public static string GetSkinName(HttpSessionState session)
        {
            return session == null ? null : session[SessionKey] as string;
        }
    }
}

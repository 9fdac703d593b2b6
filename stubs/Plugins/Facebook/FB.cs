// Stand-in for the Facebook SDK: log-in. It signs in the identity that the FACEBOOK_USER_ID setting
// names (an environment variable), else reports not signed in; nothing leaves the machine.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public static class FB
    {
        public const string UserIdSetting = "FACEBOOK_USER_ID";

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Stands in for the log-in dialog: the player signs in as the identity the setting names,
        /// or cancels when it names none. The callback gets the result at once.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string userId = Environment.GetEnvironmentVariable(UserIdSetting);
            AccessToken.CurrentAccessToken = string.IsNullOrEmpty(userId) ? null : new AccessToken(userId);
            if (callback != null)
            {
                callback(new LoginResult());
            }
        }

        private class LoginResult : ILoginResult
        {
        }
    }

    // The outcome is read from FB.IsLoggedIn and AccessToken.CurrentAccessToken.
    public interface ILoginResult
    {
    }

    public class AccessToken
    {
        // The token of the signed-in player; null when not signed in.
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        internal AccessToken(string userId)
        {
            UserId = userId;
        }
    }
}

// Stand-in for the Unity engine: UnityEngine.Social, the platform's social service: signs in the identity that the
// PLATFORM_USER_ID setting names, else nobody.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalPlayer s_LocalUser = new LocalPlayer();

        public static ILocalUser localUser
        {
            get { return s_LocalUser; }
        }

        public static void ShowAchievementsUI()
        {
        }

        private sealed class LocalPlayer : ILocalUser
        {
            public string id { get { return authenticated ? System.Environment.GetEnvironmentVariable("PLATFORM_USER_ID") : ""; } }
            public string userName { get { return id; } }
            public bool authenticated { get; private set; }

            public void Authenticate(System.Action<bool> callback)
            {
                authenticated = !string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("PLATFORM_USER_ID"));
                callback(authenticated);
            }
        }
    }
}

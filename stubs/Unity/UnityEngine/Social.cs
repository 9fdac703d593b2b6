// Stand-in for the Unity engine: UnityEngine.Social, the platform's social service (nobody is signed in).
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
            public string id { get { return ""; } }
            public string userName { get { return ""; } }
            public bool authenticated { get { return false; } }

            public void Authenticate(System.Action<bool> callback)
            {
                callback(false);
            }
        }
    }
}

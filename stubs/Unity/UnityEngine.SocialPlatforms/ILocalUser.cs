// Stand-in for the Unity engine: UnityEngine.SocialPlatforms.ILocalUser and IUserProfile, the signed-in player of the platform's social service.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

// Stand-in for the engine's Social API: the local game service, whose Authenticate signs in the
// local player of this machine.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        class LocalUser : ILocalUser
        {
            public string userName { get { return Environment.UserName; } }

            public void Authenticate(Action<bool> callback)
            {
                callback(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }
}

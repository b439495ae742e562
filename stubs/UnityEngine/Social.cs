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
            public bool authenticated { get; private set; }
            public string userName { get { return Environment.UserName; } }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(authenticated);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }
}

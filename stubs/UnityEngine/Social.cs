// Part of the stand-in for the Unity engine: Social (Game Center sign-in). It accepts unless the stand-in switch Social.Refuse is set.
using System;

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>Stand-in only: when true, Game Center refuses the sign-in.</summary>
        public static bool Refuse;
        public static LocalUser localUser { get; } = new LocalUser();

        public class LocalUser
        {
            public string id => "G:" + SystemInfo.deviceUniqueIdentifier.Substring(0, 10);
            public string userName => "Player";
            public bool underage => false;
            public void Authenticate(Action<bool> callback) => callback(!Refuse);
        }
    }
}

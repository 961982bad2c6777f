// Part of the stand-in for the Unity engine: Time (game time advanced by the frame loop, 30 frames a second).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => 1f / 30;
        public static float time { get; internal set; }
        internal static int frameCount;
    }
}

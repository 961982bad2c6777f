// Part of the stand-in for the Unity engine: Quaternion (a stored rotation, kept as Euler angles in degrees).
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public float x => Half(eulerAngles.x);
        public float y => Half(eulerAngles.y);
        public float z => Half(eulerAngles.z);
        static float Half(float degrees) => (float)Math.Sin(degrees * Math.PI / 360);
        public static Quaternion identity => new Quaternion();
    }
}

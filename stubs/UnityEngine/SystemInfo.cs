// Part of the stand-in for the Unity engine: SystemInfo, Input, LocationInfo, RuntimePlatform (this machine, no touch screen, no graphics device).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static readonly string machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
        public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(machine))).ToLowerInvariant();
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        /// <summary>
        /// Fixed at 0, where Unity reports the clock speed in MHz.
        /// </summary>
        public static int processorFrequency => 0;
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// This is the memory the garbage collector may use, in MB (bytes &gt;&gt; 20), which can
        /// be less than the RAM Unity reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVersion => "";
        public static int graphicsMemorySize => 0;
        public static string graphicsDeviceVendor => "";
        public static int graphicsDeviceVendorID => 0;
        public static int graphicsShaderLevel => 0;
        public static bool supportsShadows => false;
        public static bool supportsImageEffects => false;
        public static int supportedRenderTargetCount => 0;
    }

    public static class Input
    {
        public static int touchCount => 0;
    }

    public struct LocationInfo
    {
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }
}

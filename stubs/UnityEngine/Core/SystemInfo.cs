// Stand-in for Unity's UnityEngine.SystemInfo (headless): facts about the machine, from .NET where it knows them.
using System;

namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";

        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Fixed at 2400 here; Unity reports the processor's actual frequency in MHz.
        /// </summary>
        public static int processorFrequency => 2400;
        public static string processorType => Environment.Is64BitProcess ? "x86_64" : "x86";
        /// <summary>
        /// The memory the .NET garbage collector can use, in MiB; Unity reports the system's
        /// installed memory.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int graphicsMemorySize => 1024;
        public static int graphicsShaderLevel => 50;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsDeviceID => 0;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsLocationService => false;
        public static bool supportsVibration => false;
        public static bool supportsAudio => false;
        public static string deviceModel => "Headless";
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier => "standin-" + Environment.MachineName.ToLowerInvariant();
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int batteryLevel => -1;
        public static float batteryLevelFloat => -1f;
    }
}

// Stand-in for Unity's platform statics (Screen, Resolution, ScreenOrientation, SleepTimeout, SystemInfo,
// RuntimePlatform, NetworkReachability, Handheld). Screen is a state holder that the start program may
// set; SystemInfo answers with this machine's real values where .NET has them.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    public static class Screen
    {
        /// <summary>Window size in pixels; SetResolution changes it, and the start program may set it.</summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>The display's modes, smallest first; the start program may set them.</summary>
        public static Resolution[] resolutions { get; set; } =
            new Resolution[] { new Resolution { width = 1920, height = 1080 } };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        static string s_deviceUniqueIdentifier;

        /// <summary>Total memory of this machine in megabytes.</summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024L * 1024L)); }
        }

        /// <summary>A hex id that stays the same on this machine for this user and data folder (each
        /// data folder is a device of its own).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_deviceUniqueIdentifier == null)
                {
                    string seed = Environment.MachineName + "/" + Environment.UserName;
                    try
                    {
                        if (System.IO.File.Exists("/etc/machine-id"))
                        {
                            seed = System.IO.File.ReadAllText("/etc/machine-id").Trim() + "/" + Environment.UserName;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed + "/" + Application.persistentDataPath));
                    s_deviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return s_deviceUniqueIdentifier;
            }
        }

        public static string deviceModel
        {
            get { return "PC"; }
        }

        /// <summary>
        /// The OS family first, then its version and description, as Unity writes it
        /// (e.g. "Linux 6.1.0 Debian GNU/Linux 12 (bookworm) 64bit").
        /// </summary>
        public static string operatingSystem
        {
            get
            {
                string family = OperatingSystem.IsWindows() ? "Windows" : OperatingSystem.IsMacOS() ? "Mac OS X" : "Linux";
                return family + " " + Environment.OSVersion.Version + " " + RuntimeInformation.OSDescription
                    + (Environment.Is64BitOperatingSystem ? " 64bit" : "");
            }
        }
    }

    public static class Handheld
    {
        /// <summary>No vibration motor here: does nothing.</summary>
        public static void Vibrate()
        {
        }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Only named in a using line; no member is called.</summary>
    public static class Assert
    {
    }
}

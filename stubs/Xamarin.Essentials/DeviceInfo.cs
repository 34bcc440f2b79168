// Stand-in for Xamarin.Essentials' DeviceInfo: the device is this machine, its name and its OS.
using System;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;

        public static string Manufacturer => RuntimeInformation.OSDescription;

        public static Version Version => Environment.OSVersion.Version;
    }
}

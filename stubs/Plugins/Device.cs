// Stand-in for the Plugin.Multilingual, Plugin.DeviceInfo, Plugin.VersionTracking and Plugin.Badge packages:
// the members src/ calls, answered from this machine (UI culture, machine name, OS version) and the app assembly.
using System;
using System.Globalization;
using System.Reflection;

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        public static MultilingualImplementation Current { get; } = new MultilingualImplementation();
    }

    public class MultilingualImplementation
    {
        private CultureInfo _culture;

        /// <summary>The machine's UI culture until the app sets another.</summary>
        public CultureInfo CurrentCultureInfo
        {
            get => _culture ?? CultureInfo.CurrentUICulture;
            set => _culture = value;
        }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        public string Model => Environment.MachineName;
        public string Version => Environment.OSVersion.Version.ToString();
    }
}

namespace Plugin.VersionTracking
{
    public static class CrossVersionTracking
    {
        public static VersionTrackingImplementation Current { get; } = new VersionTrackingImplementation();
    }

    public class VersionTrackingImplementation
    {
        /// <summary>The version of the app's assembly (the running Application's, else the entry assembly), as "1.0.0".</summary>
        public string CurrentVersion
        {
            get
            {
                var assembly = Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
                return assembly?.GetName().Version?.ToString(3) ?? string.Empty;
            }
        }
    }
}

namespace Plugin.Badge
{
    public static class CrossBadge
    {
        public static BadgeImplementation Current { get; } = new BadgeImplementation();
    }

    public class BadgeImplementation
    {
        /// <summary>The number the launcher icon shows.</summary>
        public int Count { get; set; }

        public void ClearBadge() => Count = 0;
    }
}

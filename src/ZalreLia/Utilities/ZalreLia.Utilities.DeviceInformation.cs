/*
 * Declares the device queries each platform subclass must answer, plus one shared field: the
 * current region's two-letter code, read when an instance is created and handed back by the
 * Android subclass from GetDeviceCurrentCountry.
 */
using System.Globalization;

namespace ZalreLia.Utilities
{
    /// <summary>
    /// What the game can learn about the device it runs on, one subclass per platform.
    /// </summary>
    public abstract class DeviceInformation
    {
        /// <summary>
        /// A field initializer, so it is read once per instance at construction; a later change of
        /// the system region leaves this value as it was.
        /// </summary>
        protected internal string deviceCurrentCountry = RegionInfo.CurrentRegion.TwoLetterISORegionName;

        public abstract string GetDeviceUniqueIdentifier();
        public abstract string GetVendorId();
        public abstract string GetDeviceOSVersion();
        public abstract string GetDeviceModel();
        public abstract string GetDeviceMACId();
        public abstract string GetDeviceMACIdSHA1();
        public abstract string GetDeviceODIN1();
        public abstract string GetDeviceManufacturer();
        /// <summary>
        /// The Android subclass parses it from SystemInfo.operatingSystem and gives 0 when no API
        /// level is found.
        /// </summary>
        public abstract int GetDeviceAPILevel();
        public abstract string GetBuildVersion();
        public abstract string GetAdvertiserId();
        public abstract string GetBundleIdentifier();
        public abstract string GetApplicationName();
        public abstract string GetDeviceCurrentCountry();
        public abstract string GetCPU_ABI1();
        public abstract string GetCPU_ABI2();
        public abstract bool IsBuildPirated();
        public abstract Plateform GetPlatform();
    }
}

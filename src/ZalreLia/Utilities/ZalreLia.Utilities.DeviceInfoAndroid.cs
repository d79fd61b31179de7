using System.Security.Cryptography;
using System.Text;
using PAPUnity;
using UnityEngine;

namespace ZalreLia.Utilities
{
    /// <summary>
    /// The device information of the Android player, from the engine's own values.
    /// </summary>
    public class DeviceInfoAndroid : DeviceInformation
    {
        // What Android 6 and later report to every app instead of the real MAC address.
        private const string HiddenMACId = "02:00:00:00:00:00";

        private static string SHA1Hex(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                StringBuilder hex = new StringBuilder();
                foreach (byte b in sha1.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    hex.Append(b.ToString("x2"));
                return hex.ToString();
            }
        }

        public override string GetDeviceUniqueIdentifier()
        {
            return Util.GetUnityDeviceID();
        }

        public override string GetVendorId()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public override string GetDeviceOSVersion()
        {
            return SystemInfo.operatingSystem;
        }

        public override string GetDeviceModel()
        {
            return SystemInfo.deviceModel;
        }

        public override string GetDeviceMACId()
        {
            return HiddenMACId;
        }

        public override string GetDeviceMACIdSHA1()
        {
            return SHA1Hex(HiddenMACId);
        }

        /// <summary>
        /// ODIN-1 is the SHA-1 of the device's id.
        /// </summary>
        public override string GetDeviceODIN1()
        {
            return SHA1Hex(SystemInfo.deviceUniqueIdentifier);
        }

        /// <summary>
        /// On Android the model reads "manufacturer model", e.g. "samsung SM-G960F".
        /// </summary>
        public override string GetDeviceManufacturer()
        {
            return SystemInfo.deviceModel.Split(' ')[0];
        }

        /// <summary>
        /// Read from the OS text, e.g. "Android OS 9 / API-28 (PPR1.180610.011)" gives 28; 0 when
        /// it holds no API level.
        /// </summary>
        public override int GetDeviceAPILevel()
        {
            string os = SystemInfo.operatingSystem;
            int start = os.IndexOf("API-") + 4, end = start;
            while (start >= 4 && end < os.Length && char.IsDigit(os[end]))
                end++;
            return end > start ? int.Parse(os.Substring(start, end - start)) : 0;
        }

        public override string GetBuildVersion()
        {
            return Application.version;
        }

        // The advertising id comes only through the ad network's SDK.
        public override string GetAdvertiserId()
        {
            return "null";
        }

        public override string GetBundleIdentifier()
        {
            return Application.identifier;
        }

        public override string GetApplicationName()
        {
            return Application.productName;
        }

        public override string GetDeviceCurrentCountry()
        {
            return deviceCurrentCountry;
        }

        public override string GetCPU_ABI1()
        {
            return SystemInfo.processorType;
        }

        public override string GetCPU_ABI2()
        {
            return string.Empty;
        }

        public override bool IsBuildPirated()
        {
            return !Application.genuine;
        }

        public override Plateform GetPlatform()
        {
            return Plateform.ANDROID;
        }
    }
}

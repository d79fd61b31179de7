/*
 * Supplies device details when running in the Unity editor. One lazily created instance is
 * registered with DeviceInfoManager on the first Initialize call. Its overrides return fixed
 * values, apart from the Unity device ID and the inherited deviceCurrentCountry value.
 */
using PAPUnity;
using UnityEngine;

namespace ZalreLia.Utilities
{
    /// <summary>
    /// Provide information about device in which the app is running and also country.
    /// </summary>
    public class DeviceInfoUnityEditor : DeviceInformation
    {
		private static DeviceInfoUnityEditor _instance;

		/// <summary>
		/// Repeated calls return the same instance, and DeviceInfoManager receives it only on the
		/// first call, after _instance is set.
		/// </summary>
		public static DeviceInfoUnityEditor Initialize()
		{
			if (_instance == null)
			{
				_instance = new DeviceInfoUnityEditor();
                DeviceInfoManager.Initialize(_instance);
			}

			return _instance;
		}

        /// <summary>
        /// Returns the Unity device ID from <see cref="Util.GetUnityDeviceID"/>.
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceUniqueIdentifier()
        {
            return Util.GetUnityDeviceID();
        }

        public override string GetVendorId()
        {
            // Returns the four-letter text "null", not a null reference, so callers get a non-null
            // string; the other "null" getters here do the same.
            return "null";
        }

        public override string GetDeviceOSVersion()
        {
            return "null";
        }

        public override string GetDeviceModel()
        {
            return "null";
        }

        public override string GetDeviceMACId()
        {
            return "null";
        }

        public override string GetDeviceMACIdSHA1()
        {
            return "null";
        }

        public override string GetDeviceODIN1()
        {
            return "null";
        }

        public override string GetDeviceManufacturer()
        {
            return "Unity Editor";
        }

        public override int GetDeviceAPILevel()
        {
            // Fixed API level reported in the editor.
            return 8;
        }

        public override string GetBuildVersion()
        {
            return "null";
        }

        public override string GetAdvertiserId()
        {
            return "null";
        }

        public override string GetBundleIdentifier()
        {
            return "null";
        }

        public override string GetApplicationName()
        {
            return "null";
        }

        public override string GetDeviceCurrentCountry()
        {
            return deviceCurrentCountry;
        }

        public override string GetCPU_ABI1()
        {
            // Unlike the "null" getters, both CPU ABI getters return an empty string.
            return string.Empty;
        }

        public override string GetCPU_ABI2()
        {
            return string.Empty;
        }

        public override bool IsBuildPirated()
        {
            return false;
        }

        public override ZalreLia.Plateform GetPlatform()
        {
            // Reports ANDROID as the platform even in the editor.
            return ZalreLia.Plateform.ANDROID;
        }
    }
}

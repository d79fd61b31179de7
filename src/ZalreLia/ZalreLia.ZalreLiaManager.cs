using UnityEngine;
using ZalreLia.Utilities;

namespace ZalreLia
{
    public static class ZalreLiaManager
    {
        /// <summary>
        /// Registers the device information of the platform the game runs on and starts the cloud
        /// preferences.
        /// </summary>
        public static void InitializeUtilClasses()
        {
            if (Application.isEditor)
                DeviceInfoUnityEditor.Initialize();
            else
                DeviceInfoManager.Initialize(new DeviceInfo());
            ZalreLiaCloudPref.Initialize();
        }
    }
}

/*
 * Returns the device's unique identifier as Unity's SystemInfo reports it.
 */
using UnityEngine;

namespace PAPUnity
{
    public static class Util
    {
        public static string GetUnityDeviceID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
}

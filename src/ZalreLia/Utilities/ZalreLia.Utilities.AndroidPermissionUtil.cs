using System;
using UnityEngine.Android;

namespace ZalreLia.Utilities
{
    public static class AndroidPermissionUtil
    {
        public static Action<bool> onAllRequiredPermissionGrantedCallback;

        private static readonly string[] requiredPermissions = { Permission.ExternalStorageWrite };

        /// <summary>
        /// Asks for every required permission not yet granted. On a device the answer comes after a
        /// dialog, so the caller asks again on resume; the callback runs once all are granted.
        /// </summary>
        public static void AskAndroidPermissionsOnStart()
        {
            foreach (string permission in requiredPermissions)
            {
                if (!Permission.HasUserAuthorizedPermission(permission))
                    Permission.RequestUserPermission(permission);
            }
            if (Array.TrueForAll(requiredPermissions, Permission.HasUserAuthorizedPermission))
                onAllRequiredPermissionGrantedCallback(true);
        }
    }
}

// Stand-in for the engine's UnityEngine.Android.Permission: the device grants every permission asked for.
using System.Collections.Generic;

namespace UnityEngine.Android
{
    /// <summary>
    /// Grants each request at once, unlike Android, where the user answers a dialog.
    /// </summary>
    public struct Permission
    {
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";

        static readonly HashSet<string> granted = new();

        public static bool HasUserAuthorizedPermission(string permission) => granted.Contains(permission);

        public static void RequestUserPermission(string permission)
        {
            if (granted.Add(permission))
                Debug.Log($"[Device] permission {permission} granted");
        }
    }
}

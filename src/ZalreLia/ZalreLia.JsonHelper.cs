using UnityEngine;

namespace ZalreLia
{
    public static class JsonHelper
    {
        /// <summary>
        /// The object's public and serialized fields as JSON; its class must be [Serializable].
        /// </summary>
        public static string SerializeObject(object obj)
        {
            return JsonUtility.ToJson(obj);
        }
    }
}

/*
 * Passes text unchanged to Unity's Debug.Log as an info message.
 */
using UnityEngine;

namespace ZalreLia
{
    public static class ZalreLiaLogs
    {
        public static void Log(string text)
        {
            Debug.Log(text);
        }
    }
}

// Stand-ins for the game's device and service plugins (mesh animator, joystick, toast, notifications, haptics, Google services, ads, store); each prints what it is asked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FSG.MeshAnimator
{
    public class MeshAnimator : MonoBehaviour
    {
        public float speed = 1;
        /// <summary>
        /// Play has an empty body here, so nothing animates, where the mesh animator asset plays
        /// the named animation.
        /// </summary>
        public void Play(string name) { }
    }
}

public class FloatingJoystick : MonoBehaviour
{
    /// <summary>
    /// A plain settable value that no input changes here, where the joystick asset computes it from
    /// the player's touch.
    /// </summary>
    public Vector2 Direction { get; set; }
}

namespace ToastPlugin
{
    public static class ToastHelper
    {
        public static void ShowToast(string message, bool isLong) => Debug.Log("[Toast] " + message);
    }
}

public static class LocalNotification
{
    public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName = null, string channel = "default")
        => Debug.Log($"[Notification] set {id} in {delayMs} ms: {title} / {message}");

    public static void CancelNotification(int id) => Debug.Log("[Notification] cancel " + id);
}

public enum UIFeedbackType { ImpactLight, ImpactHeavy }

public static class HapticFeedback
{
    public static void Vibrate(UIFeedbackType type) => Debug.Log("[Haptic] " + type);
}

namespace AppAdvisory.social
{
    public static class LeaderboardManager
    {
        public static void Init()
        {
            Debug.Log("[Google] leaderboard init");
            if (Application.internetReachability != NetworkReachability.NotReachable)
                GooglePlayGames.PlayGamesPlatform.Authenticated = true;
        }

        public static void ReportScore(int score) => Debug.Log("[Google] report score " + score);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
        public static bool Authenticated;

        public bool IsAuthenticated() => Authenticated;
    }
}

namespace AdNetwork
{
    public static class RewardedAds
    {
        public static void Show(string placement, Action<bool> onClosed)
        {
            Debug.Log($"[Ads] rewarded ad '{placement}' shown");
            onClosed(true);
        }
    }
}

namespace StoreService
{
    public static class Billing
    {
        public static void Connect(Action<List<string>> onOwnedProducts)
        {
            Debug.Log("[Store] connected");
            onOwnedProducts(new List<string>());
        }
    }
}

/*
 * Starts a Firebase dependency check on Awake and, only once it reports the dependencies
 * available, lets ButtonClicked log an analytics event named after the button.
 */
using UnityEngine;
using Firebase;
using Firebase.Analytics;

public class GameEvents : MonoBehaviour
{
    static bool isFirebaseInitialized = false;

    void Awake()
    {
        FirebaseApp.LogLevel = LogLevel.Verbose;
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            var dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                isFirebaseInitialized = true;
            }
        });
    }

    internal static void ButtonClicked(string buttonName)
    {
        // Clicks that arrive before the asynchronous check completes, or after it fails, are
        // dropped rather than queued.
        if (isFirebaseInitialized)
        {
            FirebaseAnalytics.LogEvent($"{buttonName} clicked");
        }
    }

}

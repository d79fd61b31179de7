// Stand-in for the engine: Time, advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }
}

// Stand-in of the Unity engine (see README.md, "The stand-ins"): Time, advanced by the host's frames.
namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta, fixedStepTime;
        internal static bool inFixedStep;

        public static float time { get; internal set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta * timeScale;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime => frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = unscaledTime = frameDelta = fixedStepTime = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            inFixedStep = false;
        }
    }
}

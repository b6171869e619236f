// Stand-in for UnityEngine.Time: frame time taken from the real clock at the start of each engine frame.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void BeginFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float unscaled = (float)Math.Min(now - lastFrame, 1.0 / 3.0); // Unity's maximum delta time
            lastFrame = now;
            deltaTime = unscaled * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            clock = Stopwatch.StartNew();
            lastFrame = 0;
            time = deltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}

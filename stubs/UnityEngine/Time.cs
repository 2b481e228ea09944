// Stand-in for UnityEngine.Time: a fixed frame step driven by StandIn.Engine.Frame().
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        private static double _time;
        private static double _unscaledTime;
        private static int _frameCount;

        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// deltaTime is a fixed step here, unlike Unity, where it is the measured time of the last
        /// frame.
        /// </summary>
        public static float deltaTime => Engine.FrameStep * timeScale;
        public static float unscaledDeltaTime => Engine.FrameStep;
        public static float time => (float)_time;
        public static double timeAsDouble => _time;
        public static float unscaledTime => (float)_unscaledTime;
        public static int frameCount => _frameCount;

        // Called at the start of each frame.
        internal static void Advance(float step)
        {
            _frameCount++;
            _time += step * timeScale;
            _unscaledTime += step;
        }

        internal static void ResetClock()
        {
            _time = 0;
            _unscaledTime = 0;
            _frameCount = 0;
            timeScale = 1f;
        }
    }
}

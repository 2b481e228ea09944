// Stand-in for small Unity packages src touches: UnityEngine.Video, Unity.Mathematics, Unity.VisualScripting.
using System;
using UnityEngine;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
    }

    public sealed class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        [NonSerialized] private bool _playing;

        public bool isPlaying => _playing;

        /// <summary>
        /// Play only sets a flag, and only when a clip is set; no frames are decoded, unlike
        /// Unity's VideoPlayer.
        /// </summary>
        public void Play() => _playing = clip != null;

        public void Stop() => _playing = false;
    }
}

namespace Unity.Mathematics
{
#pragma warning disable CS8981 // Unity.Mathematics names its types in lower case.
    public struct quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public static implicit operator Quaternion(quaternion q) => new Quaternion(q.x, q.y, q.z, q.w);
    }
}

namespace Unity.VisualScripting
{
    public static class XColor
    {
        // "RRGGBB" hex, as TMP's <color=#...> tag wants it.
        public static string ToHexString(this Color color) =>
            $"{Byte(color.r):X2}{Byte(color.g):X2}{Byte(color.b):X2}";

        private static int Byte(float v) => (int)Math.Round(Mathf.Clamp01(v) * 255f);
    }
}

using System;

namespace Environment
{
    /// <summary>
    /// The ambient sound setting for one city level.
    /// </summary>
    [Serializable]
    public class EnvSound
    {
        public bool active;
        public float volumeMultiplier = 1f;
    }
}

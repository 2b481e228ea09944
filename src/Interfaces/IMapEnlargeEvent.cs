/*
 * Callback that gives listeners the map's new size as integer dimensions.
 */
using UnityEngine;

namespace Interfaces
{
    public interface IMapEnlargeEvent
    {
        public void OnMapEnlarge(Vector2Int newSize);
    }
}

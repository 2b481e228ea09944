using System.Collections.Generic;
using UnityEngine;

namespace GridSystem.Structures
{
    /// <summary>
    /// A structure that refreshes itself (e.g. a road's shape) when its neighbours change.
    /// </summary>
    public interface IUpdateable
    {
        public void UpdateIt(List<Vector2Int> neighbors);
    }
}

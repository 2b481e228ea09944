using System;
using GridSystem.Structures;

namespace GridSystem
{
    /// <summary>
    /// One entry of a map generating rule: which structure to scatter and how many. With usePercent,
    /// count is the percent of all tiles to cover.
    /// </summary>
    [Serializable]
    public class GeneratingStructure
    {
        public Structure structure;
        public bool useRandomCount;
        public int minCount;
        public int maxCount;
        public int count;
        public bool usePercent;
        public bool randomDirectionEnabled;
    }
}

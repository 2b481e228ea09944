namespace Interfaces
{
    /// <summary>
    /// Indicates that this UI element allows pointer info to be shown when hovered.
    /// </summary>
    public interface IPointerStringInfo : IPointerInfo
    {
        /// <summary>
        /// Check this before calling PointerInfo; it is false when there is nothing to show.
        /// </summary>
        public bool StringInfoDisplayable();
        /// <summary>
        /// Each tuple is a pair of strings, and the array may hold several entries.
        /// </summary>
        public (string, string)[] PointerInfo();
    }
}

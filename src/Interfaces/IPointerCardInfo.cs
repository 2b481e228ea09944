namespace Interfaces
{
    /// <summary>
    /// Indicates that this UI element allows pointer info to be shown when hovered.
    /// </summary>
    public interface IPointerCardInfo : IPointerInfo
    {
        /// <summary>
        /// Check this before calling PointerCardInfo, since not every hover has card info.
        /// </summary>
        public bool CardInfoDisplayable();
        public string PointerCardInfo();
    }
}

namespace Interfaces
{
    /// <summary>
    /// Marker base of IPointerCardInfo and IPointerStringInfo: things that show info when hovered.
    /// </summary>
    public interface IPointerInfo
    {
    }
}

/*
 * Declares OnFlip, whose flag is true when the coin shows heads.
 */
namespace Interfaces
{
    public interface ICoinFlipEvent
    {
        public void OnFlip(bool head);
    }
}

/*
 * Contract for objects that can show and hide a size display.
 */
namespace Interfaces
{
    public interface ISizeShower
    {
        public void ShowSize();
        public void HideSize();
    }
}

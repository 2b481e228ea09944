/*
 * Contract for objects that step between tabs to the right or left.
 */
namespace Interfaces
{
    public interface IHaveTabs
    {
        public void RightTab();
        public void LeftTab();
    }
}

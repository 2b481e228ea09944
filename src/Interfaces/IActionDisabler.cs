namespace Interfaces
{
    public interface IActionDisabler
    {
        // False while this object blocks the hand actions.
        public bool ActionEnabled { get; }
    }
}

/*
 * Declares OnDrawCountChanged, a parameterless callback raised when the draw count changes.
 */
namespace Interfaces
{
    public interface IDrawCountChanged
    {
        public void OnDrawCountChanged();
    }
}

/*
 * Single-method contract for objects that apply localization through Localize.
 */
namespace Interfaces
{
    public interface ILocalize
    {
        public abstract void Localize();
    }
}

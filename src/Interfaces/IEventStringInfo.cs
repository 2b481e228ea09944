/*
 * Declares GetInfo, which returns a text description of an event.
 */
namespace Interfaces
{
    public interface IEventStringInfo
    {
        public string GetInfo();
    }
}

/*
 * Abstract base for city events: copies a title and text into the inherited Name and Description,
 * and offers empty virtual start, per-turn and end hooks for subclasses.
 */
using Actions;
using Enums;
using ScriptableObjects;

namespace CityEventSystem
{
    public abstract class CityEvent : BaseEvent
    {
        public bool customEvent;
        public CardSet Set;
        public CityEvent(TitleAndText info)
        {
            Name = info.title;
            Description = info.text;
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnEveryTurn()
        {
        }

        public virtual void OnEnd()
        {
        }
    }
}

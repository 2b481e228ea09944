/*
 * Abstract base shared by disasters and troubles; it only passes the event's title-and-text info
 * up to the base event.
 */
using Interfaces;
using Classes;
using PerkSystem;
using ScriptableObjects;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions
{
	public abstract class BadCondition : CityEvent
	{
		public BadCondition(TitleAndText info) : base(info) { }
	}
}

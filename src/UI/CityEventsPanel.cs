/*
 * Mirrors active upgrades and city events into two fixed pools of icon slots, one for disasters
 * and one for everything else. Slots are filled in order and the rest are hidden. The refresh runs
 * every frame from Update and also whenever CityEventsManager reports an event, which the panel
 * subscribes to in Start.
 */
using System.Linq;
using Actions;
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using Interfaces;
using Managers;
using UnityEngine;

namespace UI
{
    public class CityEventsPanel : MonoBehaviour, ICityEventHandler
    {
        [SerializeField] private UIParticles.CityEventUI[] icons;
        [SerializeField] private UIParticles.CityEventUI[] disasterIcons;
        private void Start()
        {
            CityEventsManager.Instance.AddCityEventListener(this);
        }

        private void UpdateIcons()
        {
            // Upgrades come first and are not filtered by icon; only non-disaster events that have
            // an icon follow. The combined count must not exceed icons.Length, or the indexing
            // below throws.
            var list = UpgradeManager.Instance.ActiveUpgrades
                .Concat<BaseEvent>(CityEventsManager.Instance.ActiveEvents.Where(e => !(e is Disaster) && e.Icon != null)).ToList();
            
            var iconUsed = 0;

            for (var i = 0; i < list.Count; i++)
            {
                icons[i].Initialize(list[i]);
                icons[i].gameObject.SetActive(true);
                icons[i].GetComponent<UIParticles.CityEventUI>().enabled = true;
                iconUsed++;
            }
            
            // Slots from the first unused index onward are hidden and their component disabled, so
            // a shrinking list leaves no stale icons.
            for (var i = iconUsed; i < icons.Length; i++)
            {
                icons[i].gameObject.SetActive(false);
                icons[i].GetComponent<UIParticles.CityEventUI>().enabled = false;
            }
            
            var disasters = CityEventsManager.Instance.ActiveEvents.Where(e => e is Disaster && e.Icon != null)
                .ToList();
            
            iconUsed = 0;
            
            for (var i = 0; i < disasters.Count; i++)
            {
                disasterIcons[i].Initialize(disasters[i]);
                disasterIcons[i].gameObject.SetActive(true);
                iconUsed++;
            }
            
            for (var i = iconUsed; i < disasterIcons.Length; i++)
            {
                disasterIcons[i].gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            UpdateIcons();
        }

        public void OnCityEventAction(CityEvent cityEvent)
        {
            UpdateIcons();
        }
    }
}

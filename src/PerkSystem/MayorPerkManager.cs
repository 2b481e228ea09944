/*
 * Holds one instance of each mayor perk, built from inspector assets in Awake, and tracks which
 * one is active plus an accumulated cost adjustment. MayorButton calls MayorButton() here. If the
 * resource manager has enough money for the combined cost, the money is spent, the active perk
 * acts and registered IMayorButtonEvent listeners are notified; otherwise an error sound plays.
 * Save data keeps only the active perk's id and the added cost. A mode rule can switch the active
 * perk to the sandbox perk.
 */
using System.Collections.Generic;
using System.Linq;
using Interfaces;
using PerkSystem.Perks;
using UI.UIPanels;
using UnityEngine;

namespace PerkSystem
{
    public class MayorPerkManager : MonoBehaviour, IHaveData<SaveSystem.DataTypes.MayorPerkData>,
        IHaveRules<ModeSystem.Rules.PerkRule>
    {
        public static MayorPerkManager Instance { get; private set; }
        public MayorPerk ActivePerk { get; private set; }
        [SerializeField] private MayorButton mayorButton;

        public DefaultPerk DefaultPerk { get; private set; }
        [SerializeField] private ScriptableObjects.PerkInfo def;

        public CountryRoads RoadPerk { get; private set; }
        [SerializeField] private ScriptableObjects.PerkInfo road;

        public StateSupport SupportPerk { get; private set; }
        [SerializeField] private ScriptableObjects.PerkInfo sup;

        public BureaucraticState BureaucraticPerk { get; private set; }
        [SerializeField] private ScriptableObjects.PerkInfo bureaucratic;

        public SandboxPerk SandboxPerk { get; private set; }
        [SerializeField] private ScriptableObjects.PerkInfo sandboxPerk;

        /// <summary>
        /// A fresh list on each call.
        /// </summary>
        public List<MayorPerk> Perks => new List<MayorPerk>()
            { DefaultPerk, RoadPerk, SupportPerk, BureaucraticPerk, SandboxPerk };

        /// <summary>
        /// GetCost adds this to whichever perk is active. It accumulates through ChangeCostBy and
        /// is saved, so it survives perk switches.
        /// </summary>
        private int _additionalCost = 0;

        private readonly List<IMayorButtonEvent> _mayorButtonEvents = new List<IMayorButtonEvent>();

        public void AddMayorButtonEvent(IMayorButtonEvent mayorButtonEvent)
        {
            _mayorButtonEvents.Add(mayorButtonEvent);
        }

        public void RemoveMayorButtonEvent(IMayorButtonEvent mayorButtonEvent)
        {
            _mayorButtonEvents.Remove(mayorButtonEvent);
        }

        private void MayorButtonEvents()
        {
            // Iterates over a copy, so a listener can add or remove listeners from inside
            // OnMayorButton without breaking the loop.
            foreach (var mayorButtonEvent in new List<IMayorButtonEvent>(_mayorButtonEvents))
            {
                mayorButtonEvent.OnMayorButton();
            }
        }

        private void Awake()
        {
            // Only the first instance becomes Instance. Later instances still build their own
            // perks but cannot be reached through Instance.
            if (Instance == null)
            {
                Instance = this;
            }

            DefaultPerk = new DefaultPerk(def);
            RoadPerk = new CountryRoads(road);
            SupportPerk = new StateSupport(sup);
            BureaucraticPerk = new BureaucraticState(bureaucratic);
            SandboxPerk = new SandboxPerk(sandboxPerk);
            ActivePerk = DefaultPerk;
        }

        public void TryClickButton()
        {
            mayorButton.TryClick();
        }

        public void ChangeCostBy(int value)
        {
            _additionalCost += value;
        }

        public int GetCost()
        {
            // Example: a perk costing 5, after ChangeCostBy(2) is called twice, costs 9. Negative
            // values lower the total.
            return ActivePerk.Cost + _additionalCost;
        }

        public void SetPerk(MayorPerk perk)
        {
            ActivePerk = perk;
        }

        public bool MayorButton()
        {
            var cost = GetCost();
            if (Managers.ResourceManager.Instance.HaveMoney(cost))
            {
                Managers.ResourceManager.Instance.SpendMoney(cost);
                // The perk acts only after the money is spent, and listeners hear about it only
                // after the perk has acted.
                ActivePerk.OnButtonActivated();
                MayorButtonEvents();
                return true;
            }
            Managers.SoundManager.Instance.PlayClip(Managers.SoundManager.Instance.errorSound);
            return false;
        }

        public void Load(SaveSystem.DataTypes.MayorPerkData data)
        {
            // The cost is restored before the perk lookup, so it stays set even if that lookup
            // throws.
            _additionalCost = data.additionalCost;
            // An unknown id makes First throw.
            ActivePerk = Perks.First(p => p.Id == data.id);
        }

        /// <summary>
        /// With no saved data nothing changes, which leaves Awake's defaults: DefaultPerk and zero
        /// added cost.
        /// </summary>
        public void OnDataNull()
        {
        }

        public SaveSystem.DataTypes.MayorPerkData GetData()
        {
            return new SaveSystem.DataTypes.MayorPerkData()
            {
                additionalCost = _additionalCost,
                id = ActivePerk.Id
            };
        }

        public void SetRule(ModeSystem.Rules.PerkRule rule)
        {
            // A false flag leaves the current perk as it is.
            if (rule.SandboxPerk)
            {
                ActivePerk = SandboxPerk;
            }
        }
    }
}

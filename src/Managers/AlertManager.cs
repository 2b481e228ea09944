/*
 * Keeps a row of red alert slots that light up and go out during play, and tells registered
 * listeners each time the row changes. SetRule turns the feature on and sets how many slots a new
 * game gets, OnDataNull builds that many empty slots, Load rebuilds them from saved AlertsData,
 * and GetData writes them back. While RedAlertsActive is false, every mutator and listener method
 * returns at once.
 */
using System.Collections.Generic;
using System.Linq;
using Classes;
using Enums;
using SaveSystem.DataTypes;
using ModeSystem.Rules;
using UnityEngine;
using Interfaces;
using ScriptableObjects;


namespace Managers
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class AlertManager : MonoBehaviour, IHaveData<AlertsData>, IHaveRules<AlertRules>
    {
        #region Singleton
        public static AlertManager Instance { get; private set; }
        #endregion

        #region Fields
        
        public List<RedAlert> RedAlerts { get; private set; } = new();
        public bool RedAlertsActive { get; private set; }
        /// <summary>
        /// Counts lit slots of any type, while RedAlertLimit counts every slot, lit or not.
        /// </summary>
        public int RedAlertCount => RedAlerts.ToList().FindAll(b => b.Lit).Count;
        public int PermanentRedAlertCount => RedAlerts.ToList().FindAll(b => b.Lit && b.Type == RedAlertType.None).Count;
        public int RedAlertLimit => RedAlerts.Count;
        /// <summary>
        /// Each lit slot that has a reason adds one dash-prefixed line, so a lit LowWater slot
        /// followed by a lit Pick slot gives "-" + lowWater text + "\n-" + pick text + "\n"; with
        /// no such slots the result is an empty string.
        /// </summary>
        public string RedAlertReasons => RedAlerts.Where(r => r.Lit && r.Reason != RedAlertReason.None).Aggregate("",
            (current, r) => current + "-" + GetReasonTextOfAlert(r.Reason) + "\n");

        private string GetReasonTextOfAlert(RedAlertReason reason)
        {
            return reason switch
            {
                RedAlertReason.Pick => pick.text.ToString(),
                RedAlertReason.QuestCard => quest.text.ToString(),
                RedAlertReason.LowWater => lowWater.text.ToString(),
                RedAlertReason.LowEle => lowEle.text.ToString(),
                RedAlertReason.LowSafe => lowSafe.text.ToString(),
                RedAlertReason.LowEnvi => lowEnvi.text.ToString(),
                RedAlertReason.LowEdu => lowEdu.text.ToString(),
                _ => ""
            };
        }
        

        [SerializeField] private TitleAndText lowWater;
        [SerializeField] private TitleAndText lowEle;
        [SerializeField] private TitleAndText lowSafe;
        [SerializeField] private TitleAndText lowEnvi;
        [SerializeField] private TitleAndText lowEdu;
        [SerializeField] private TitleAndText quest;
        [SerializeField] private TitleAndText pick;
        #endregion

        #region Units
        private readonly List<IRedAlertEvent> _redAlertEvents = new();

        /// <summary>
        /// SetRule overwrites this with AlertRules.redAlertLimit, and only OnDataNull reads it, so
        /// SetRule must run first for the mode's limit to apply.
        /// </summary>
        private int _defaultRedAlertCount = 3;
        #endregion
       
        #region Unity

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }
        #endregion

        #region RedAlerts
        public void AddRedAlertListener(IRedAlertEvent redAlertEvent)
        {
            // RedAlertsActive starts false, so a listener registered before SetRule enables alerts
            // is not kept.
            if (!RedAlertsActive) return;
            _redAlertEvents.Add(redAlertEvent);
        }
        public void RemoveRedAlertListener(IRedAlertEvent redAlertEvent)
        {
            if (!RedAlertsActive) return;
            _redAlertEvents.Remove(redAlertEvent);
        }
        private void RedAlertEvents(bool gained)
        {
            if (!RedAlertsActive) return;

            // Loops over a copy, so a listener can add or remove listeners inside OnRedAlert
            // without breaking the loop.
            foreach (var redAlertEvent in new List<IRedAlertEvent>(_redAlertEvents))
            {
                redAlertEvent.OnRedAlert(gained);
            }
        }
        /// <summary>
        /// Raises the limit by adding one unlit slot, and listeners get false because no alert was
        /// gained.
        /// </summary>
        public void GetRedAlertLimit()
        {
            if (!RedAlertsActive) return;

            RedAlerts.Add(new RedAlert());
            RedAlertEvents(false);
        }
        public void GainRedAlert(RedAlertType type, RedAlertReason reason)
        {
            if (!RedAlertsActive) return;

            // When every slot is already lit, the new alert is dropped, not queued.
            if (RedAlerts.All(r => r.Lit)) return;

            // A typed alert is refused if any slot, lit or not, already holds that type, while
            // None-typed alerts may fill several slots.
            if (type != RedAlertType.None && RedAlerts.Any(r => r.Type == type)) return;
            
            // Lights the earliest unlit slot, so slots fill in list order.
            RedAlerts.First(r => !r.Lit).TurnOn(type, reason);
            
            RedAlertEvents(true);
        }
        public void DecreaseRedAlert(RedAlertType type)
        {
            if (!RedAlertsActive) return;
            
            // Does nothing when no lit slot carries this type.
            if (RedAlerts.All(r => !r.Lit || r.Type != type)) return;
            
            // Only the first lit slot of the type is turned off, so one call clears one None alert
            // at a time.
            RedAlerts.First(r => r.Lit && r.Type == type).TurnOff();

            RedAlertEvents(false);
        }

        #endregion

        public void SetRule(AlertRules rule)
        {
            RedAlertsActive = rule.redAlertsActive;
            _defaultRedAlertCount =  rule.redAlertLimit;
        }
        
        
        /// <summary>
        /// Replaces the list, so the slot count comes from the save and not from the rule limit.
        /// </summary>
        public void Load(AlertsData data)
        {
            RedAlerts = new List<RedAlert>();
            foreach (var alertData in data.redAlerts)
            {
                RedAlerts.Add(new RedAlert()
                {
                    Lit = alertData.lit,
                    Type = alertData.type,
                    Reason = alertData.reason,
                });
            }
        }
        public void OnDataNull()
        {
            // Clears the list in place and then adds the rule's number of fresh unlit slots.
            RedAlerts.Clear();

            for (var i = 0; i < _defaultRedAlertCount; i++)
            {
               RedAlerts.Add(new RedAlert());
            }
        }
        public AlertsData GetData()
        {
            return new AlertsData()
            {
                redAlerts = RedAlerts.Select(r => new RedAlertData()
                {
                    lit = r.Lit, type = r.Type, reason = r.Reason
                }).ToList()
            };
        }
    }
}

/*
 * Serializable save record holding a run's list of red alert entries.
 */
using System.Collections.Generic;
using Classes;
using Enums;
using UnityEngine;

namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class AlertsData : SaveData
    {
        public List<RedAlertData> redAlerts;
    }
}

/*
 * Serializable save record holding the upgrades and freeUpgrades lists as EventData entries.
 */
using System.Collections.Generic;

namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class UpgradesData : SaveData
    {
        public List<EventData> upgrades;
        public List<EventData> freeUpgrades;
    }
}

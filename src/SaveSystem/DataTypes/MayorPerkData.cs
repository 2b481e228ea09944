/*
 * Serializable save record that MayorPerkManager.GetData fills and Load reads: the active perk's
 * id and its added cost.
 */
namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class MayorPerkData : SaveData
    {
        public int id;
        public int additionalCost;
    }
}

/*
 * Serializable save record holding two integer multipliers for disaster handling.
 */
namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class DisasterHandleData : SaveData
    {
        public int resMultiplier;
        public int officerMultiplier;
    }
}

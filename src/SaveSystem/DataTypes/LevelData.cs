/*
 * Serializable save record holding a single level number.
 */
namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class LevelData : SaveData
    {
        public int level;
    }
}

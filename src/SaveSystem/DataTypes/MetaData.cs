/*
 * Serializable save record holding a single xp count.
 */
namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class MetaData : SaveData
    {
        public int xp;
    }
}

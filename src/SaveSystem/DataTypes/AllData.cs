/*
 * Serializable top-level save record combining run data, meta data and the high score.
 */
namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class AllData : SaveData
    {
        public RunData runData;
        public MetaData metaData;
        public int highScore;
    }
}

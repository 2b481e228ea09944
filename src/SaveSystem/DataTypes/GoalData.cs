/*
 * Serializable save record holding a goal's level, id and value.
 */
namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class GoalData : SaveData
    {
        public int level;
        public int id;
        public int value;
    }
}

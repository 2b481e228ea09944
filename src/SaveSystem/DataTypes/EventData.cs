/*
 * Serializable save record for one event entry. textData defaults to an empty string rather than
 * null.
 */
namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class EventData : SaveData
    {
        public int id;
        public int stack;
        public int countdown;
        public int extra;
        public string textData = "";
    }
}

/*
 * Serializable save record for one card: its id and its countdown value.
 */
namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class CardData : SaveData
    {
        public int id;
        public int countdown;
    }
}

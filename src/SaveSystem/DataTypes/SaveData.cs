/*
 * Abstract base for every save record. SerializeManager accepts only types derived from it.
 */
namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public abstract class SaveData
    {
    }
}

/*
 * Lets an object restore from and return its own SaveData subtype.
 */
using SaveSystem.DataTypes;

namespace Interfaces
{
    public interface IHaveData<T> where T : SaveData
    {
        public void Load(T data);

        public void OnDataNull();

        public T GetData();
    }
}

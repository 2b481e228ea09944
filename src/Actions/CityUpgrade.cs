/*
 * Abstract base for city upgrades. The constructor copies the id, set, icons, texts and type from
 * an upgrade info asset, and subclasses apply their effects in OnGainUpgrade. By default, Load and
 * GetData restore and save only the id; subclasses may override both to carry extra state.
 */
using Enums;
using Interfaces;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public abstract class CityUpgrade : BaseEvent, IHaveData<EventData>
    {
        public CardSet Set;
        public UpgradeType UpgradeType;

        public abstract void OnGainUpgrade();

        public CityUpgrade(UpgradeInfo upgradeInfo)
        {
            Id = upgradeInfo.id;
            Set = upgradeInfo.set;
            Icon = upgradeInfo.icon;
            SmallIcon = upgradeInfo.smallIcon;
            Name = upgradeInfo.title;
            Description = upgradeInfo.text;
            UpgradeType = upgradeInfo.upgradeType;
        }

        public virtual void Load(EventData data)
        {
            Id = data.id;
        }

        public void OnDataNull()
        {
        }

        public virtual EventData GetData() => new EventData { id = Id };
    }
}

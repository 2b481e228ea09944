/*
 * City upgrade that raises the maximum money by one while environment is below -10 and takes the
 * bonus back once it is not. _changed records whether the bonus is applied, so repeated resource
 * changes neither stack it nor remove it twice. The flag is saved in the countdown field.
 */
using Classes;
using Interfaces;
using Managers;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public class ExtremeCapitalism : CityUpgrade, IResourcesChangedEvent
    {
        private bool _changed;

        public ExtremeCapitalism(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            Managers.ResourceManager.Instance.AddResourceChangedListener(this);
            // On gain, the current environment is checked at once rather than waiting for the next
            // change.
            Control();
        }

        public void OnResourcesChanged(CityResources resources)
        {
            Control();
        }

        private void Control()
        {
            var resourceManager = ResourceManager.Instance;
            // Example: environment at -11 with no bonus applies +1 and notifies listeners, and a
            // later rise to -10 removes the bonus.
            if (resourceManager.Resources.environment < -10)
            {
                if (_changed) return;
                resourceManager.ChangeMaxMoneyBy(1);
                Notify();
                _changed = true;
                return;
            }

            if (!_changed) return;
            resourceManager.ChangeMaxMoneyBy(-1);
            _changed = false;
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            _changed = data.countdown == 1;
            // Load restores the flag and only re-subscribes, without the immediate Control call
            // made on gain, so the next resource change decides.
            Managers.ResourceManager.Instance.AddResourceChangedListener(this);
        }

        public override EventData GetData()
        {
            return new EventData { id = Id, countdown = _changed ? 1 : 0 };
        }
    }
}

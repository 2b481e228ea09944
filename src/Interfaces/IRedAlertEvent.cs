namespace Interfaces
{
    public interface IRedAlertEvent
    {
        /// <param name="gained">Wheter you gained or lost the status of being in RedAlert.</param>
        public void OnRedAlert(bool gained);
    }
}

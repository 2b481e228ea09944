/*
 * Static one-line actions that change city state. Each turns an integer into a resource, score or
 * money change and passes it to the resource, alert or trouble-meter managers. Resource amounts
 * are built by scaling a unit CityResources, so GainWater(3) adds (3,0,0,0).
 */
using Classes;
using Enums;
using Managers;

namespace Events
{
    public class ResourceActions : UnityEngine.MonoBehaviour
    {
        public static void GainElectric(int value) => ResourceManager.Instance.AddResource(CityResources.Electricity * value);
        public static void GainEducation(int value) => ResourceManager.Instance.AddScore(QuestScores.Education * value);
        public static void SpendEducation(int value) => ResourceManager.Instance.SpendScore(QuestScores.Education * value);
        
        public static void GainSafety(int value) => ResourceManager.Instance.AddResource(CityResources.Safety * value);
        public static void GainEnvironment(int value) => ResourceManager.Instance.AddResource(CityResources.Environment * value);
        /// <summary>
        /// Spends value of each of the four resources; for example, LoseOne(1) spends (1,1,1,1).
        /// </summary>
        public static void LoseOne(int value) => ResourceManager.Instance.SpendResource(CityResources.One * value);
        /// <summary>
        /// Picks one resource with equal odds and adds exactly one unit of it; each call picks
        /// again.
        /// </summary>
        public static void GainRandomResource() => ResourceManager.Instance.AddResource(CityResources.RandomOne());
        /// <summary>
        /// Draws its own random resource, independent of any earlier GainRandomResource call.
        /// </summary>
        public static void LoseRandomResource() => ResourceManager.Instance.SpendResource(CityResources.RandomOne());
        public static void SpendOfficer(int value) => ResourceManager.Instance.SpendOfficer(value);
        public static void IncreaseTroubleMeter() => CityEventSystem.CityEventsManager.Instance.IncreaseTroubleMeter();
        public static void DecreaseTroubleMeter() => CityEventSystem.CityEventsManager.Instance.DecreaseTroubleMeter();
        public static void ResetTroubleMeter() => CityEventSystem.CityEventsManager.Instance.ResetTroubleMeter();
        
        public static void LoseEnvironment(int value) => ResourceManager.Instance.SpendResource(CityResources.Environment * value);
        /// <summary>
        /// Scales One, so a multiplier of 2 adds (2,2,2,2).
        /// </summary>
        public static void GainEachResource(int multiplier) => ResourceManager.Instance.AddResource(CityResources.One * multiplier);
        public static void LoseElectric(int value) => ResourceManager.Instance.SpendResource(CityResources.Electricity * value);
        
        public static void GainWater(int value) => ResourceManager.Instance.AddResource(CityResources.Water * value);
        public static void LoseWater(int value) => ResourceManager.Instance.SpendResource(CityResources.Water * value);
        
        public static void GainTourism(int value) => ResourceManager.Instance.AddScore(QuestScores.Tourism * value);
        public static void GainIndustry(int value) => ResourceManager.Instance.AddScore(QuestScores.Industry * value);

        public static void GainMoney(int value) => ResourceManager.Instance.AddMoney(value);
        /// <summary>
        /// Passes a fixed 1 as the first argument and value as the second, unlike GainMaxMoney,
        /// which passes only value.
        /// </summary>
        public static void GainMaxMoneyForDays(int value) => ResourceManager.Instance.ChangeMaxMoneyBy(1, value);
        public static void GainMaxMoney(int value) => ResourceManager.Instance.ChangeMaxMoneyBy(value);
        public static void LosePopulation(int value) => ResourceManager.Instance.LosePopulation(value);

        /// <summary>
        /// Raises a red alert with None as both its type and its reason.
        /// </summary>
        public static void GainRedAlert() => AlertManager.Instance.GainRedAlert(RedAlertType.None, RedAlertReason.None);
    }
}

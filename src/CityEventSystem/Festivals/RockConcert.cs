/*
 * Awards tourism score once, scaled by the average of safety and environment, with a floor of 5.
 */
using UnityEngine;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class RockConcert : Festival
    {
        public RockConcert(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            ResourceManager manager = ResourceManager.Instance;
            // For example, safety 3 and environment 4 average 3.5, which is raised to 5. Safety 9
            // and environment 4 give 6.5, which the int cast truncates to 6.
            manager.AddScore(QuestScores.Tourism * (int) Mathf.Clamp((manager.Resources.safety
                                                                     + manager.Resources.environment) / 2f,
                                                                    5f,
                                                                    float.PositiveInfinity));
        }
    }
}

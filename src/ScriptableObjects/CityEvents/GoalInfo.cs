/*
 * Asset describing one city goal: a goal type, an id and two integer values, added to the
 * inherited title and text.
 */
using Classes;
using UnityEngine;
using Enums;

namespace ScriptableObjects.CityEvents
{
    [CreateAssetMenu(fileName = "GoalInfo", menuName = "ScriptableObjects/CityEvents/GoalInfo", order = 3)]
    public class GoalInfo : TitleAndText
    {
        public GoalType goalType;
        public int id;
        public int value1;
        public int value2;
    }
}

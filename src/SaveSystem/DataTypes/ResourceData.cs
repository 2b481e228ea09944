/*
 * Serializable save record of city resources, quest scores, money, population, officers and money
 * bonuses. moneyBonusses starts as an empty list rather than null.
 */
using System.Collections.Generic;
using Classes;
using UnityEngine;

namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class ResourceData : SaveData
    {
        public CityResources cityResources;
        public QuestScores questScores;
        public int money;
        public int population;
        public int officer;
        public int maxMoneyAddition;
        public List<int> moneyBonusses = new List<int>();
    }
}

/*
 * Lowers the city's trouble meter instead of changing population, and merges with every bonus
 * type.
 */
using System;
using CityEventSystem;
using Classes;
using Managers;
using UI;
using UnityEngine;

namespace GridSystem.TileBonuses
{
    public class SafetyBonus : TileBonus
    {
        public SafetyBonus()
        {
            Type = Enums.TileBonusType.SafetyBonus;
        }

        public override bool Mergeable(TileBonus bonus)
        {
            return true;
        }

        public override int AfterBonusValue(int population)
        {
            // Lowers the meter only when population is positive and always returns 0. OnLateBonus,
            // by contrast, lowers it with no population check.
            if (population > 0)
                CityEventsManager.Instance.DecreaseTroubleMeter();

            return 0;
        }

        public override void OnLateBonus(int population)
        {
            CityEventsManager.Instance.DecreaseTroubleMeter();
        }

        public override Color GetBonusColor()
        {
            return new Color(0.4943395f, 1, 0.9568302f, 0.2980392f);
        }
    }
}

/*
 * Raises population by a quarter, rounded up, and cancels out against a negative environment
 * bonus.
 */
using System;
using Classes;
using Managers;
using UI;
using UnityEngine;

namespace GridSystem.TileBonuses
{
    public class PositiveEnvironmentBonus : TileBonus
    {
        public PositiveEnvironmentBonus()
        {
            Type = Enums.TileBonusType.PositiveEnvironment;
        }

        public override bool Mergeable(TileBonus bonus)
        {
            // Meeting a negative bonus removes this bonus from its tile and returns false. Any
            // other type merges.
            if (bonus is not NegativeEnvironmentBonus)
                return true;
            Tile.RemoveBonus(this);
            return false;
        }

        public override int AfterBonusValue(int population)
        {
            // Population 7 gives 2, because 1.75 is rounded up.
            return Mathf.CeilToInt(population * 0.25f);
        }

        public override void OnLateBonus(int population)
        {
            var value = Mathf.CeilToInt(population * 0.25f);
            ResourceManager.Instance.AddPopulation(value);
        }

        public override Color GetBonusColor()
        {
            return new Color(0.6114922f, 1, 0.145283f, 0.2980392f);
        }
    }
}

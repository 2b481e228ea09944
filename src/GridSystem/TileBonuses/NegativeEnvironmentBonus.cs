/*
 * Lowers population by a quarter, rounded up, and cancels out against a positive environment
 * bonus.
 */
using System;
using Classes;
using Managers;
using UnityEngine;

namespace GridSystem.TileBonuses
{
    public class NegativeEnvironmentBonus : TileBonus
    {
        public NegativeEnvironmentBonus()
        {
            Type = Enums.TileBonusType.NegativeEnvironment;
        }

        public override bool Mergeable(TileBonus bonus)
        {
            // Meeting a positive bonus removes this bonus from its tile and returns false. Any
            // other type merges.
            if (bonus is not PositiveEnvironmentBonus)
                return true;
            Tile.RemoveBonus(this);
            return false;
        }

        public override int AfterBonusValue(int population)
        {
            // Population 10 gives -3, because 2.5 is rounded up before the sign is applied.
            return -Mathf.CeilToInt(population * 0.25f);
        }

        public override void OnLateBonus(int population)
        {
            var value = Mathf.CeilToInt(population * 0.25f);
            ResourceManager.Instance.LosePopulation(value);
        }

        public override Color GetBonusColor()
        {
            return new Color(1, 0, 0.05096338f, 0.2980392f);
        }
    }
}

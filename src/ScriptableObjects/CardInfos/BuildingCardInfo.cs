/*
 * Card asset for building cards. It adds a required tile bonus type, resources, population and
 * officer values and a list of structures, and reports its type as Building.
 */
using System.Collections.Generic;
using Classes;
using Enums;
using GridSystem.Structures;
using UnityEngine;

namespace ScriptableObjects.CardInfos
{
    [CreateAssetMenu(fileName = "BuildingCardInfo", menuName = "ScriptableObjects/CardInfo/BuildingCardInfo",
        order = 1)]
    public class BuildingCardInfo : CardInfo
    {
        public TileBonusType bonusReq;
        public CityResources resources;
        public int population;
        public int officer;
        public override CardType CardType() => Enums.CardType.Building;
        public List<Structure> structures;
    }
}

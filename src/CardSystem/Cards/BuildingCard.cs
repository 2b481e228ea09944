/*
 * Building cards pick one structure at random from their info and copy its population, officer and
 * resource values. They keep the starting resources so ResetResource can undo what
 * ChangeResourceBy added. Selecting hands the card to the map's build state. Playing reads the
 * structure and tile bonuses that build state last recorded, then adds vote, population, officers
 * and resources before firing the on-play events. The card text shows a resource line, the
 * description and a size label built from the structure's footprint.
 */
using System;
using System.Collections.Generic;
using Classes;
using DG.Tweening;
using Enums;
using GridSystem;
using GridSystem.Structures;
using GridSystem.TileBonuses;
using Interfaces;
using JetBrains.Annotations;
using Managers;
using ScriptableObjects.CardInfos;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CardSystem.Cards
{
    public class BuildingCard : Card, ISizeShower
    {
        private BuildingCardInfo _buildingCardInfo;
        public TileBonusType reqBonus;

        [SerializeField] private TMP_Text sizeText;
        [SerializeField] private GameObject size;

        [SerializeField] protected int resourceFontSize = 40;

        private Structure _structure;
        private int _population;
        private int _officer;
        private CityResources _resources;
        protected CityResources _defaultResources;

        public override void InitializeCard(CardInfo cInfo)
        {
            base.InitializeCard(cInfo);
            _buildingCardInfo = (BuildingCardInfo)cInfo;
            reqBonus = _buildingCardInfo.bonusReq;
            // Integer Random.Range excludes the upper bound, so every index in the list can be
            // drawn; an empty list makes the index access throw.
            _structure = _buildingCardInfo.structures[Random.Range(0, _buildingCardInfo.structures.Count)];
            _resources = _buildingCardInfo.resources;
            _population = _buildingCardInfo.population;
            _officer = _buildingCardInfo.officer;
            // ResetResource sets _resources back to this starting value.
            _defaultResources = _resources;
            UpdateCardUI();
        }

        public override void OnPlay()
        {
            var mapManager = MapManager.Instance;
            // The build state's last structure and bonus list are read after this call, so they
            // must still hold the last build once the map is back in its default state.
            mapManager.SetDefaultState();

            RunManager.Instance.AddVote(GetVote());
            mapManager.BuildState.LastBuildStructure.Pop = _population;

            var popIncrease = 0;

            var bonuses = mapManager.BuildState.LastBuildBonuses;

            if (bonuses.Count > 0)
            {
                foreach (var tileBonus in bonuses)
                {
                    // Each bonus returns an increase computed from the base population, and the
                    // base is added once after the loop. Example: population 3 with bonuses giving
                    // 1 and -2 yields 1 + (-2) + 3 = 2.
                    popIncrease += tileBonus.AfterBonusValue(_population);
                }
            }

            popIncrease += _population;
            // A negative total is passed to LosePopulation as its magnitude, so a total of -4
            // loses 4.
            if (popIncrease >= 0)
            {
                ResourceManager.Instance.AddPopulation(popIncrease);
            }
            else
            {
                ResourceManager.Instance.LosePopulation(-popIncrease);
            }

            ResourceManager.Instance.AddOfficer(_officer);

            ResourceManager.Instance.AddResource(_resources);
            GetOnPlayEvents().Invoke();
        }

        public override void OnSelect()
        {
            var mapManager = MapManager.Instance;
            // The build state is reset and given this card before the map switches into it.
            mapManager.BuildState.OnReset();
            mapManager.BuildState.SetBuilding(this);
            mapManager.ChangeState(mapManager.BuildState);
        }

        public void ChangeResourceBy(CityResources resources)
        {
            // Changes add onto the current resources, so repeated calls stack until ResetResource
            // restores the starting values.
            _resources += resources;
            UpdateCardUI();
        }

        public void ResetResource()
        {
            _resources = _defaultResources;
            UpdateCardUI();
        }

        public override void OnUnSelect()
        {
            MapManager.Instance.SetDefaultState();
        }

        public Structure GetStructure()
        {
            return _structure;
        }

        public CityResources GetResource()
        {
            return _resources;
        }

        public virtual int GetVote()
        {
            // Vote is the clamped cost plus the structure's tile area: cost 5 on a 2x3 structure
            // gives 5 + 6 = 11.
            var area = _structure.size.x * _structure.size.y;
            return GetCost() + area;
        }

        public int GetPopulation()
        {
            return _population;
        }

        public int GetOfficer()
        {
            return _officer;
        }

        public void ShowSize()
        {
            // Tweens the size badge to local Y 0.25 over 0.1 seconds; HideSize tweens it back to 0
            // in the same time.
            size.transform.DOLocalMoveY(0.25f, 0.1f);
        }

        public void HideSize()
        {
            size.transform.DOLocalMoveY(0f, 0.1f);
        }

        public override void UpdateCardUI()
        {
            base.UpdateCardUI();

            // The resource line is built from _defaultResources, then icons are replaced and the
            // font size is applied; a newline follows, then the description with names coloured.
            descriptionText.text = $"{StringMethods.SetSizeToText(StringMethods.HandleIcons(StringMethods.GetResourceTextOfCard(this, _defaultResources)), resourceFontSize)}\n" +
                                   $"{StringMethods.HandleNames(cardInfo.description.ToString(), cardInfoColor)}";

            sizeText.text = $"{GetStructure().size.x}x{GetStructure().size.y}";
        }

        public List<TileBonus> GetBonus()
        {
            // Bonuses follow the sign of each value: positive safety adds a safety bonus, and
            // positive or negative environment adds the matching environment bonus. Zero values
            // add nothing, so the list can be empty.
            var list = new List<TileBonus>();
            if (GetResource().safety > 0)
            {
                list.Add(new SafetyBonus());
            }

            if (GetResource().environment > 0)
            {
                list.Add(new PositiveEnvironmentBonus());
            }

            if (GetResource().environment < 0)
            {
                list.Add(new NegativeEnvironmentBonus());
            }

            return list;
        }
    }
}

/*
 * A card for placing a group of road cells of a fixed size. Selecting it resets the build state
 * and switches MapManager to the group build state with the size from the card info. Unselecting
 * or playing it returns the map to its default state, and the size badge slides up and down on
 * show and hide.
 */
using DG.Tweening;
using GridSystem;
using ScriptableObjects.CardInfos;
using TMPro;
using UnityEngine;
using Interfaces;

namespace CardSystem.Cards
{
    public class RoadCard : Card, ISizeShower
    {
        private RoadCardInfo _roadCardInfo;
        private Vector2Int _size;

        [SerializeField] private TMP_Text _sizeText;
        [SerializeField] private GameObject size;

        public Vector2 GetSize()
        {
            // The integer size is returned as a Vector2 through the implicit conversion.
            return _size;
        }

        public override void InitializeCard(CardInfo cInfo)
        {
            base.InitializeCard(cInfo);

            _roadCardInfo = (RoadCardInfo) cInfo;
            _size = _roadCardInfo.size;

            // Shown as width by height, so a 3 by 1 size reads "3x1".
            _sizeText.text = _size.x + "x" + _size.y;

            UpdateCardUI();
        }

        public override void OnPlay()
        {
            MapManager.Instance.SetDefaultState();
        }

        public void ShowSize()
        {
            // Tweens the badge's local y to 0.25 over 0.1 seconds; HideSize tweens it back to 0.
            size.transform.DOLocalMoveY(.25f, .1f);
        }

        public void HideSize()
        {
            size.transform.DOLocalMoveY(0, .1f);
        }

        public override void OnSelect()
        {
            var mapManager = MapManager.Instance;

            mapManager.BuildState.OnReset();

            mapManager.GroupBuildState.SetSize(_size);
            mapManager.ChangeState(mapManager.GroupBuildState);
        }

        public override void OnUnSelect()
        {
            MapManager.Instance.SetDefaultState();
        }
    }
}

/*
 * Moves a pedestrian along its path one tile per tween, turning its pivot to face each step. When
 * the path runs out, it hands itself to EnvironmentManager.ResetHuman.
 */
using System.Collections.Generic;
using DG.Tweening;
using Classes;
using GridSystem;
using Managers;
using UnityEngine;

namespace Environment
{
    public class Human : EnvironmentObject
    {
        private static readonly List<float> CornerCenters = new List<float> { -2.75f, 2.75f };
        private const float RSide = .7f;

        protected override void OnStart()
        {
            // Places the figure near one of the four tile corners: each axis picks -2.75 or 2.75
            // and adds a random offset of up to 0.7 either way; for example, 2.75 - 0.3 gives
            // 2.45.
            var x = CornerCenters.PickRandom() + Random.Range(-RSide, RSide);
            var z = CornerCenters.PickRandom() + Random.Range(-RSide, RSide);
            pivot.transform.localPosition = new Vector3(x, 0, z);
            transform.localScale = Vector3.one;
        }

        public override void MoveNextTile()
        {
            gameObject.SetActive(true);
            var tr = transform;
            var nextTile = Path.Dequeue();
            var nextTileCoord = nextTile.Coordinate;
            var targetDir = Vector3.zero;
            
            // Moving to a smaller x yaws the pivot -90, a larger x yaws it 90, and a smaller y
            // yaws it 180. Moving to a larger y, or staying in place, keeps zero rotation.
            if (CurrentTile.Coordinate.x > nextTileCoord.x)
                targetDir = Vector3.up * -90;
            else if (CurrentTile.Coordinate.x < nextTileCoord.x)
                targetDir = Vector3.up * 90;
            else if (CurrentTile.Coordinate.y > nextTileCoord.y)
                targetDir = Vector3.up * 180;
            
            pivot.transform.DORotate(targetDir, .75f);
            
            var worldPos = GridMap.GetWorldPositionOfTileCenter(nextTileCoord.x, nextTileCoord.y);
            tr.DOMove(worldPos, Speed).OnComplete(() =>
            {
                CurrentTile = nextTile;
                if (Path.Count > 0) MoveNextTile();
                else EnvironmentManager.ResetHuman(this, CurrentTile);
            }).SetEase(Ease.Linear);
        }
    }
}

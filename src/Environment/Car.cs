/*
 * Drives a car along its queued path tile by tile with DOTween. It turns the pivot toward each
 * tile center and starts each move from the previous move's completion callback until the queue is
 * empty, then EnvironmentManager.ResetCar takes the car back. When two cars touch, the one with
 * the shorter move time hops its pivot up and down, and _canJump blocks another hop until the
 * landing finishes.
 */
using DG.Tweening;
using Events;
using GridSystem;
using Managers;
using UnityEngine;

namespace Environment
{
    public class Car : EnvironmentObject
    {
        public AnimationCurve inCurve;
        public AnimationCurve outCurve;

        public float JumpUpAmount, JumpUpTime, JumpDownTime;
        private bool _canJump = true;
        
        protected override void OnStart()
        {
            transform.localScale = Vector3.one;
        }

        public override void MoveNextTile()
        {
            gameObject.SetActive(true);
            var tr = transform;
            var nextTile = Path.Dequeue();
            var nextTileCoord = nextTile.Coordinate;
            var worldPos = GridMap.GetWorldPositionOfTileCenter(nextTileCoord.x, nextTileCoord.y);

            pivot.transform.DOLookAt(new Vector3(worldPos.x, pivot.transform.position.y, worldPos.z), 0.25f);
            
            // Speed is the tween duration in seconds, not a rate.
            tr.DOMove(worldPos, Speed).OnComplete(() =>
            {
                CurrentTile = nextTile;
                if (Path.Count > 0) MoveNextTile();
                else EnvironmentManager.ResetCar(this, CurrentTile);
            }).SetEase(Ease.Linear);
        }
        
        private void OnTriggerEnter(Collider other)
        {
            var o = other.gameObject;
            // Speed is the move time, so the car with the smaller value, which is the faster one,
            // jumps. When both cars have equal values, neither jumps.
            if (!_canJump || !o.TryGetComponent(out Car otherCar) || Speed >= otherCar.Speed) return;
            _canJump = false;
            pivot.transform.DOLocalMoveY(JumpUpAmount, JumpUpTime)
                .SetEase(inCurve)
                .OnComplete(() => {
                    pivot.transform.DOLocalMoveY(0, JumpDownTime)
                        .SetEase(outCurve)
                        .OnComplete(() =>
                        {
                            _canJump = true;
                        });
                });
        }
    }
}

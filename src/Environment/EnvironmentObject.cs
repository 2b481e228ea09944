/*
 * Base class for moving props such as cars and humans. SetPath loads a tile queue, takes its first
 * tile as the current one and rolls a random move duration, and subclasses consume the remaining
 * tiles in MoveNextTile. OnReset stops running tweens and drops the pivot back to ground height.
 */
using System.Collections.Generic;
using DG.Tweening;
using GridSystem;
using UnityEngine;

namespace Environment
{
    public abstract class EnvironmentObject : MonoBehaviour
    {
        [SerializeField] protected GameObject pivot;
        [SerializeField] protected float minMoveTime = 0.5f, maxMoveTime = 1f;
        public Transform camPos;
        
        [SerializeField] protected float Speed;
        protected Queue<Tile> Path;
        
        public Tile CurrentTile { get; protected set; }

        protected abstract void OnStart();

        public void SetPath(IEnumerable<Tile> path, bool restart = false)
        {
            Path = new Queue<Tile>(path);
            // The path needs at least one tile, because Queue.Dequeue throws on an empty queue.
            CurrentTile = Path.Dequeue();
            Speed = Random.Range(minMoveTime, maxMoveTime);
            
            // A restart keeps the object where it stands and skips OnStart; only a fresh path
            // snaps it onto the first tile.
            if (restart) return;
            var coord = CurrentTile.Coordinate;
            transform.position = GridMap.GetWorldPositionOfTileCenter(coord.x, coord.y);
            OnStart();
        }

        public abstract void MoveNextTile();

        public void OnReset()
        {
            pivot.transform.DOKill();
            var p = pivot.transform.position;
            p = new Vector3(p.x, 0, p.z);
            pivot.transform.position = p;
            transform.DOKill();
        }
    }
}

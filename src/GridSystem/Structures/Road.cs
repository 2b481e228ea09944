/*
 * Shows or hides a road piece's four arm objects and its centre piece depending on which
 * neighbouring tiles hold a road structure. UpdateIt pairs each neighbour coordinate with the arm
 * at the same index in the array Awake builds. Each arm it shows gets its animator switched off
 * two seconds later by a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Classes;
using UnityEngine;

namespace GridSystem.Structures
{
    public class Road : Structure, IUpdateable
    {
        [SerializeField] private GameObject down;
        [SerializeField] private GameObject left;
        [SerializeField] private GameObject right;
        [SerializeField] private GameObject up;
        [SerializeField] private GameObject middle;
        private GameObject[] _sides;

        private void Awake()
        {
            // The order left, up, right, down decides which entry of the neighbour list controls
            // which arm, so callers must pass neighbours in that order.
            _sides = new[] { left, up, right, down };
        }

        /// <summary>
        /// Reads only the first four neighbour entries, and fewer than four throws. A missing tile
        /// or a tile without a road hides that arm. The middle piece shows only if at least one arm
        /// does.
        /// </summary>
        public void UpdateIt(List<Vector2Int> neighbors)
        {
            var isRoad = false;
            var map = MapManager.Instance.GridMap;
            for (int i = 0; i < 4; i++)
            {
                var structure = map.GetTile(neighbors[i])?.GetStructure();
                var s = _sides[i];
                var animator = s.GetComponent<Animator>();
                if (structure != null && structure.structureType is Enums.StructureType.Road)
                {
                    // An arm shown again gets its animator back, so it appears with its animation.
                    if (!s.activeSelf) animator.enabled = true;
                    s.SetActive(true);
                    isRoad = true;
                    // Each call starts its own two-second timer for every road neighbour, and the
                    // first of these to finish disables the animator.
                    StartCoroutine(CloseAnimator(animator));
                }
                else
                    s.SetActive(false);
            }

            middle.SetActive(isRoad);
        }

        private IEnumerator CloseAnimator(Animator animator)
        {
            yield return new WaitForSeconds(2);
            animator.enabled = false;
        }
    }
}

/*
 * Holds a placed building's settings and its runtime state: type, size, overbuild rules, neighbour
 * requirements, and the population and bonus figures shown on its floating panel. The neighbour
 * requirements are either one per side or one for all sides, and an inspector toggle picks which.
 * UpdateUIText writes the figures to the panel and lifts the panel above UiTextPos. MeshHandler
 * swaps the original mesh for a baked one after bakedMeshWaitTime seconds, and main-menu buildings
 * do this swap on their own at Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Classes;
using NaughtyAttributes;
using UI;
using UnityEngine;

namespace GridSystem.Structures
{
    public class Structure : MonoBehaviour
    {
        public string customId;
        public int id;
        public Enums.StructureType structureType;
        public Vector2Int size;
        public bool mainMenuBuilding;
        public bool mustOverbuild;
        public bool canOverbuild;
        public bool rotatable = true;
        public float bakedMeshWaitTime;
        [NonSerialized] public int Pop;
        [NonSerialized] public Vector3 UiTextPos;
        /// <summary>
        /// PBonus minus NBonus becomes the single population bonus shown on the panel, while SBonus
        /// is passed on separately.
        /// </summary>
        [NonSerialized] public int PBonus;
        [NonSerialized] public int NBonus;
        [NonSerialized] public int SBonus;
        [NonSerialized] public BonusUIPanel UiText;
        [NonSerialized] public bool SystemBuild;
        /// <summary>
        /// Tile's copying constructor points this at the new tile that takes over the structure.
        /// </summary>
        [NonSerialized] public Tile BaseTile;

        public GameObject bakedMesh;
        public GameObject originalMesh;
        public GameObject silhouette;
        public bool setNeighborReqsForEachSide;

        /// <summary>
        /// The ShowIf and HideIf attributes leave only one of the two requirement forms visible in
        /// the inspector, depending on setNeighborReqsForEachSide.
        /// </summary>
        [Header("Neighbor Requirements")] [ShowIf("setNeighborReqsForEachSide")]
        public Enums.StructureType downSideReq;

        [ShowIf("setNeighborReqsForEachSide")]
        public Enums.StructureType rightSideReq;

        [ShowIf("setNeighborReqsForEachSide")]
        public Enums.StructureType upSideReq;

        [ShowIf("setNeighborReqsForEachSide")] public Enums.StructureType leftSideReq;

        [HideIf("setNeighborReqsForEachSide")]
        public Enums.StructureType requiredNeighbors;

        public GameObject fire;
        [NonSerialized] public Enums.Direction Direction;
        [Range(0, 3)] public float uiHeightMultiplier = 1;

        private void Start()
        {
            if (mainMenuBuilding)
                MeshHandler();
        }

        public void UpdateUIText()
        {
            // With no panel assigned, nothing is updated. For example, Pop 10, PBonus 3 and NBonus
            // 1 show population 10 with bonus 2.
            if (UiText == null) return;
            // The text is cleared first so that HandleIcons afterwards works only on what
            // UpdateText has just written.
            UiText.GetText().text = "";
            var popBonus = PBonus - NBonus;
            UiText.UpdateText(Pop, popBonus, SBonus);
            UiText.GetText().text =
                StringMethods.HandleIcons(UiText.GetText().text);

            // The panel's height above UiTextPos is BaseHeight times uiHeightMultiplier (0 to 3),
            // so a multiplier of 1.5 puts it 1.5 base heights up.
            UiText.transform.position = UiTextPos + Vector3.up * (BonusUIPanel.BaseHeight * uiHeightMultiplier);
        }

        public void MeshHandler()
        {
            // Without a baked mesh nothing changes, and the original mesh stays visible.
            if (bakedMesh != null)
            {
                StartCoroutine(BakedMeshHandler());
            }
        }

        private IEnumerator BakedMeshHandler()
        {
            // After the wait the baked mesh is shown and the original hidden, so originalMesh has
            // to be assigned whenever bakedMesh is.
            yield return new WaitForSeconds(bakedMeshWaitTime);

            bakedMesh.SetActive(true);
            originalMesh.SetActive(false);
        }
    }
}

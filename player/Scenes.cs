using GridSystem;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The build index to scene table. Scene 0, the first one loaded, is the main menu as scene 1
    /// is: nothing in the scripts moves on from 0 to 1, and the console's restart loads 0 to start
    /// the game over. The persistent managers sit in every scene.
    /// </summary>
    public static class Scenes
    {
        public static void Orders()
        {
            PersistentScene.Orders();
            GameScene.Orders();
        }

        public static void Build(int index)
        {
            PersistentScene.Build();
            if (index == 2)
            {
                GameScene.Build();
            }
            else
            {
                MenuScene.Build();
            }
        }

        public static bool TileWorldPosition(int x, int y, out Vector3 world)
        {
            world = Vector3.zero;
            var map = MapManager.Instance;
            if (map == null || map.GridMap == null || map.GridMap.GetTile(new Vector2Int(x, y)) == null)
            {
                return false;
            }

            world = GridMap.GetWorldPositionOfTileCenter(x, y);
            return true;
        }
    }
}

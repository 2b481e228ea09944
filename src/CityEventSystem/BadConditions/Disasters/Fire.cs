/*
 * A disaster that sets placed buildings on fire one at a time and drains resources each turn in
 * proportion to how many are burning. OnStart clears the shared lists and ignites one building.
 * OnEveryTurn either spreads the fire or charges the cost, and OnEnd hides every fire object that
 * was shown. The burning tiles in _tiles are also the save state: GetData packs them into a digit
 * string, and Load parses it back and reignites each tile.
 */
using System.Collections.Generic;
using System.Linq;
using Classes;
using GridSystem;
using ScriptableObjects.CityEvents;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CityEventSystem.BadConditions.Disasters
{
    public class Fire : Disaster
    {
        private readonly GameObject _firePrefab;
        /// <summary>
        /// Number of buildings ignited; on a turn that charges the cost, this many random resources
        /// are spent.
        /// </summary>
        private int _fireCount;
        private readonly List<Tile> _tiles = new();
        private readonly List<GameObject> _fires = new();

        public Fire(DisasterInfo titleAndText, GameObject firePrefab) : base(titleAndText)
        {
            _firePrefab = firePrefab;
        }

        public override void OnStart()
        {
            _fireCount = 0;
            _fires.Clear();
            _tiles.Clear();
            SetRandomFire();
        }

        public override void OnEnd()
        {
            _fireCount = 0;
            foreach (var fire in _fires)
            {
                fire.gameObject.SetActive(false);
            }
            _fires.Clear();
            _tiles.Clear();
        }

        /// <summary>
        /// Shows the structure's own fire object at its silhouette's position and rotation. It
        /// records the tile and the fire so OnEnd can hide them and the tile is never picked again.
        /// </summary>
        private void SetFireToBuilding(Tile tile)
        {
            _fireCount++;
            _tiles.Add(tile);
            var fire = tile.GetStructure().fire;
            fire.gameObject.transform.rotation = tile.GetStructure().silhouette.transform.rotation;
            fire.gameObject.transform.position = tile.GetStructure().silhouette.transform.position;
            fire.gameObject.SetActive(true);
            _fires.Add(fire); 
        }

        /// <summary>
        /// Encodes each burning tile with no base tile as four digits, a two-digit x then a
        /// two-digit y; tiles (3,12) and (5,7) give "03120507".
        /// </summary>
        private string GetTilesAsString()
        {
            var tilesText = "";
            foreach (var tile in _tiles.Where(t => t.GetBaseTile() == null))
            {
                var coordinate = tile.Coordinate;
                var xTxt = coordinate.x < 10 ? "0" + coordinate.x : coordinate.x.ToString();
                var yTxt = coordinate.y < 10 ? "0" + coordinate.y : coordinate.y.ToString();
                tilesText = tilesText + xTxt  + yTxt;
            }
            return tilesText;
        }

        public void SetRandomFire()
        {
            // Candidates are filled tiles with no base tile whose structure is a building listed
            // in PlacedBuildings and that are not already burning.
            var availableTiles = MapManager.Instance.GridMap.GetAllTiles()
                .Where(t => t.Filled && t.GetBaseTile() == null && t.GetStructure().structureType == Enums.StructureType.Building && MapManager.Instance.PlacedBuildings.Contains(t.GetStructure()))
                .ToList().Where(t => !_tiles.Contains(t)).ToList();
            
            if (availableTiles.Count > 0)
            {
                var tile = availableTiles.PickRandom();
                SetFireToBuilding(tile);
            }
        }

        public override void OnEveryTurn()
        {
            var availableTiles = MapManager.Instance.GridMap.GetAllTiles()
                .Where(t => t.Filled && t.GetBaseTile() == null && t.GetStructure().structureType == Enums.StructureType.Building && MapManager.Instance.PlacedBuildings.Contains(t.GetStructure()))
                .ToList().Where(t => !_tiles.Contains(t)).ToList();
            
            if (availableTiles.Count > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1.
                // About half of the turns spread the fire and the rest charge the cost.
                switch (Random.Range(0,2))
                {
                    case 0:
                        var tile = availableTiles.PickRandom();
                        SetFireToBuilding(tile);
                        break;
                    default:
                        // With 3 fires, three random resources are spent, one at a time.
                        for (var i = 0; i < _fireCount; i++){ Managers.ResourceManager.Instance.SpendResource(CityResources.RandomOne()); }
                        break;
                }
            }
            else
            {
                // When no building is left to ignite, the cost is charged every turn.
                for (var i = 0; i < _fireCount; i++){ Managers.ResourceManager.Instance.SpendResource(CityResources.RandomOne()); }  
            }
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);

            var codes = data.textData;
            // Splits the saved string into four-character codes; "03120507" gives "0312" and
            // "0507", read as x=3,y=12 and x=5,y=7.
            var chunks = (int)System.Math.Ceiling(codes.Length / 4.0);
            var coordinates = new string[chunks];
            
            for (var i = 0; i < chunks; i++)
            {
                var start = i * 4;
                var length = System.Math.Min(4, codes.Length - start);
                coordinates[i] = codes.Substring(start, length);
            }

            foreach (var coordinate in coordinates)
            {
                var x = System.Convert.ToInt32(coordinate.Substring(0,2));
                var y = System.Convert.ToInt32(coordinate.Substring(2,2));
                // Reigniting through SetFireToBuilding rebuilds _tiles, _fires and _fireCount from
                // the save.
                SetFireToBuilding(MapManager.Instance.GridMap.GetTile(new Vector2Int(x, y)));
            }
        }

        public override SaveSystem.DataTypes.EventData GetData()
        {
            return new SaveSystem.DataTypes.EventData()
            {
                countdown = this.Countdown,
                id = this.Id,
                textData = GetTilesAsString()
            };
        }
    }
}

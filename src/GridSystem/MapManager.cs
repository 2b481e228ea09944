/*
 * Keeps the game's tile grid and the ground objects under it, and sends map input to whichever
 * grid state is active. Awake builds the states and binds the input actions. After that, either
 * SetRule then OnDataNull generates a fresh map from the seed, or Load rebuilds one from saved
 * MapData. SetVariables then hooks up the map enlarge rule. Turn starts or card plays then call
 * EnlargeMap, which grows the grid around its old centre and notifies the enlarge listeners.
 * GetData writes every tile in GetAllTiles order, and Load reads the tiles back in that same
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using CameraControl;
using CardSystem;
using CardSystem.Cards;
using Classes;
using DG.Tweening;
using Enums;
using Enums.ModeSystem;
using GridSystem.GridStates;
using GridSystem.Structures;
using GridSystem.TileBonuses;
using Interfaces;
using Managers;
using ModeSystem.Rules;
using Props;
using SaveSystem.DataTypes;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace GridSystem
{
    /// <summary>
    /// Instance is set only by the first MapManager that wakes. Any later copy still builds its own
    /// states and input bindings, but only Instance enables or disables the controls in OnEnable
    /// and OnDisable.
    /// </summary>
    public class MapManager : MonoBehaviour, IHaveData<MapData>, IHaveRules<MapRule>, ICardPlayEvent, IInputModuleChanged
    {
        /// <summary>
        /// On load and on enlarge, this is moved to GridMap.Pivot and scaled by Width/20 and
        /// Height/20. For example, a 5x5 map gives a scale of 0.25 on x and z.
        /// </summary>
        [FormerlySerializedAs("b20")][SerializeField] private GameObject boardObject;
        [SerializeField] private AudioClip grass;
        [SerializeField] private AudioClip board;
        public AudioClip[] quake;

        [SerializeField] Camera uIcam;

        private PlayerControls _playerControls;

        public GameObject Trash;
        public GameObject TrashCan;

        public AnimationCurve Trashcurvex;
        public AnimationCurve Trashcurvey;
        public AnimationCurve Trashcurvez;
        public AnimationCurve TrashScale;

        /// <summary>
        /// True while any state other than DefaultState is active, such as the build, destroy or
        /// group build state.
        /// </summary>
        public bool Active => _activeState != DefaultState;

        //Common
        public static MapManager Instance { get; private set; }

        public bool MapEnlargeActive { get; private set; }
        public MapEnlargeType EnlargeType { get; private set; }
        /// <summary>
        /// Starts as a 5x5 grid, but Load and OnDataNull replace it before any map is generated.
        /// </summary>
        public GridMap GridMap { get; private set; } = new GridMap(5, 5, CellSize);
        public Vector3 MousePos { get; private set; }
        public GameObject HoverObject { get; private set; }

        /// <summary>
        /// Both flags are updated only in Update, and only on the frame the left button is pressed
        /// or released. They record whether the hit object is on layer 6, and are not updated in
        /// gamepad mode.
        /// </summary>
        public bool LastClickedObjectIsCard { get; private set; }
        public bool LastReleaseObjectIsCard { get; private set; }
        /// <summary>
        /// Holds only the player's buildings. Generated buildings are built but never added here,
        /// and GetData uses membership in this list to set each tile's systemBuild flag.
        /// </summary>
        public List<Structure> PlacedBuildings { get; private set; } = new();

        public BuildState BuildState { get; private set; }
        public DestroyMapState DestroyMapState { get; private set; }
        public GroupBuildState GroupBuildState { get; private set; }
        public DefaultState DefaultState { get; private set; }

        private int _width;
        private int _height;

        /// <summary>
        /// Also used at compile time by the GridMap initializer above. EnlargeMap shifts the pivot
        /// by CellSize/2 for each doubled tile count, which is one full cell for every tile added
        /// on a side.
        /// </summary>
        public const int CellSize = 8;
        /// <summary>
        /// Its meaning depends on EnlargeType: for Turn it is the turn interval, for EmptyTile the
        /// empty tile threshold, and for FilledRate a fill percentage.
        /// </summary>
        private int _mapEnlargeValue;
        /// <summary>
        /// Number of tiles added on each side per enlarge. EnlargeMap doubles it to get the total
        /// growth.
        /// </summary>
        private Vector2Int _enlargeAmount;

        /// <summary>
        /// The tile under the cursor, or the tile chosen by gamepad navigation. States read it
        /// through GetActiveCoordinate.
        /// </summary>
        private Vector2Int _activeCoordinate;

        //Map Generator
        [Space(25), Header("Map Generator")] [SerializeField]
        private string seed;

        [SerializeField] private GameObject propsParent;
        /// <summary>
        /// GenerateMap picks an entry by counting unlocked MainBuilding unlocks, clamped to the
        /// last index.
        /// </summary>
        [SerializeField] private Structure[] mainStructures;
        [SerializeField] private Structure road;

        [NaughtyAttributes.InfoBox("Seeds generates different results if rules are changed!")]
        [SerializeField]
        private ScriptableObjects.GeneratingRules generatingRules;

        /// <summary>
        /// Has the same dimensions as GridMap.Map, one ground object per tile. EnlargeMap carries
        /// old entries over to their shifted index.
        /// </summary>
        internal GameObject[,] GroundMap;
        [SerializeField] private GameObject[] grounds;
        [SerializeField] private AnimationCurve groundScaleCurve;
        [SerializeField] private GameObject dustParticle;

        //Events
        private readonly List<IOverBuildEvent> _overBuildEvents = new();
        private readonly List<IMapEnlargeEvent> _mapEnlargeEvents = new();
        private readonly List<IEndGameCardPlayedEvent> _endGameCardPlayedEvents = new();

        private GridState _activeState;

        //Build System
        [Space(25), Header("Build System")]
        [SerializeField, NaughtyAttributes.InfoBox("Do not change the order! Make additions to the end.",
             NaughtyAttributes.EInfoBoxType.Warning)]
         private Structure[] structures;

        [SerializeField] private GameObject highlightObject;
        [SerializeField] private Material blue;
        [SerializeField] private Material red;
        [SerializeField] private GameObject[] bonusMeshes;
        [SerializeField] private GameObject[] shredders;
        [SerializeField] private GameObject buildUiPanel;
        [SerializeField] private GameObject destroyUiPanel;

        //Destroy System
        [Space(25), Header("Destroy System")]
        [SerializeField] private Material pink;

        [SerializeField] private PopFace positivePopFace;
        [SerializeField] private PopFace negativePopFace;
        [SerializeField] private PopFace notrPopFace;

        [FormerlySerializedAs("BonusUI"), SerializeField]
        private BonusUIPanel bonusUI;

        public void AddEndGameCardEvent(IEndGameCardPlayedEvent endGameCardPlayedEvent)
        {
            _endGameCardPlayedEvents.Add(endGameCardPlayedEvent);
        }

        public void RemoveEndGameCardEvent(IEndGameCardPlayedEvent endGameCardPlayedEvent)
        {
            _endGameCardPlayedEvents.Remove(endGameCardPlayedEvent);
        }

        public void EndGameCardEvents()
        {
            // Loops over a copy, so a listener may add or remove listeners inside its callback
            // without breaking the enumeration. The other two event loops below do the same.
            foreach (var endGameCardPlayedEvent in new List<IEndGameCardPlayedEvent>(_endGameCardPlayedEvents))
            {
                endGameCardPlayedEvent.OnEndGameCardPlayed();
            }
        }

        public void AddMapEnlargeEvent(IMapEnlargeEvent mapEnlargeEvent)
        {
            _mapEnlargeEvents.Add(mapEnlargeEvent);
        }

        public void RemoveMapEnlargeEvent(IMapEnlargeEvent mapEnlargeEvent)
        {
            _mapEnlargeEvents.Remove(mapEnlargeEvent);
        }

        private void MapEnlargeEvents(Vector2Int newSize)
        {
            foreach (var mapEnlargeEvent in new List<IMapEnlargeEvent>(_mapEnlargeEvents))
            {
                mapEnlargeEvent.OnMapEnlarge(newSize);
            }
        }

        public void AddOverBuildListener(IOverBuildEvent overBuildEvent)
        {
            _overBuildEvents.Add(overBuildEvent);
        }

        public void RemoveOverBuildListener(IOverBuildEvent overBuildEvent)
        {
            _overBuildEvents.Remove(overBuildEvent);
        }

        private void OverBuildEvents()
        {
            foreach (var overBuildEvent in new List<IOverBuildEvent>(_overBuildEvents))
            {
                overBuildEvent.OnOverBuild();
            }
        }

        private void OnEnable()
        {
            // _playerControls is created in Awake, which runs before OnEnable. Only the registered
            // Instance toggles it.
            if (Instance == this)
            {
                _playerControls.Enable();
            }
        }

        private void OnDisable()
        {
            if (Instance == this)
            {
                _playerControls.Disable();
            }
        }

        private void Awake()
        {
            // A second MapManager does not replace the first and is not destroyed.
            if (Instance == null)
            {
                Instance = this;
            }

            _playerControls = new PlayerControls();
            // All three build-type states share highlightObject and the materials. GroupBuildState
            // also gets BuildState, so BuildState must be created first.
            BuildState = new BuildState(this, buildUiPanel, structures, highlightObject, red, blue, bonusMeshes,
                new[] { positivePopFace, negativePopFace, notrPopFace }, bonusUI);
            DestroyMapState = new DestroyMapState(this, destroyUiPanel, highlightObject, pink, shredders);
            GroupBuildState = new GroupBuildState(this, buildUiPanel, BuildState, highlightObject, red, blue, road);

            DefaultState = new DefaultState(this);
            // Starting in DefaultState makes Active false until ChangeState is called.
            _activeState = DefaultState;

            // Each map input is forwarded to whichever state is active when it fires. These
            // bindings are never removed.
            _playerControls.MapInputs.LeftClick.started += _ => LeftClick();
            _playerControls.MapInputs.RightClick.started += _ => RightClick();
            _playerControls.MapInputs.LeftShoulder.started += _ => LeftShoulder();
            _playerControls.MapInputs.LeftClick.canceled += _ => LeftClickRelease();
            _playerControls.MapInputs.Tab.started += _ => TabClick();
            _playerControls.MapInputs.Tab.canceled += _ => TabCancel();
            // Cancel only ends the hand's current action while the hand holds something; otherwise
            // it does nothing.
            _playerControls.MapInputs.Cancel.started += _ =>
            {
                if (HandManager.Instance.HoldingAnything)
                    HandManager.Instance.ActiveStateForceOver();
            };
            // Each stick or key axis is cast to int, which truncates toward zero. A reading of
            // (0.7, 1) becomes (0, 1), so only full deflections move the selection.
            _playerControls.MapInputs.TileNavigation.started +=
                context => TileNavigationKey(new Vector2Int((int)context.ReadValue<Vector2>().x,
                    (int)context.ReadValue<Vector2>().y));

            // Every structure gets its id. For those with a silhouette, the fire particle shape
            // takes the silhouette's mesh, so the particles use that mesh's shape.
            for (var index = 0; index < structures.Length; index++)
            {
                var structure = structures[index];
                structure.id = index;
                if (structure.silhouette == null)
                    continue;

                var particleShapeModule = structure.fire.GetComponentInChildren<ParticleSystem>().shape;
                particleShapeModule.mesh = structure.silhouette.GetComponentInChildren<MeshFilter>().sharedMesh;
            }
        }

        private void Start()
        {
            // Runs OnStart of DefaultState, the state set in Awake.
            _activeState.OnStart();

            InputManager.Instance.AddInputModuleChangedEvent(this);
        }

        private void Update()
        {
            // In gamepad mode the cursor is not read; TileNavigationKey moves the active
            // coordinate instead.
            if (InputManager.GamepadModeActive)
                return;

            var point = Mouse.current.position.ReadValue();
            // The UI camera is tested first against the Cards layer, up to 10000 units. If it
            // hits, that card hit is used and the main camera is skipped; otherwise the main
            // camera ray is cast with no layer mask.
            var hitCardLayer = Physics.Raycast(uIcam.ScreenPointToRay(point), out var hit, 10000,
                LayerMask.GetMask("Cards"));
            if (!hitCardLayer)
            {
                HoverObject = null;
                if (!Physics.Raycast(Camera.main.ScreenPointToRay(point), out hit))
                {
                    HoverObject = null;
                    return;
                }
            }

            if (Mouse.current.leftButton.wasPressedThisFrame)
                LastClickedObjectIsCard = hit.collider.gameObject.layer == 6;
            else if (Mouse.current.leftButton.wasReleasedThisFrame)
                LastReleaseObjectIsCard = hit.collider.gameObject.layer == 6;

            MousePos = hit.point;
            HoverObject = hit.collider.gameObject;
            // The state is notified only when the cursor crosses into another tile, not on every
            // frame.
            var newCoord = GridMap.WorldToCoordinate(hit.point);
            if (newCoord == _activeCoordinate) return;

            _activeCoordinate = newCoord;
            _activeState.OnActiveTileChanged();
        }

        private void LeftClick()
        {
            _activeState.OnLeftClick();
        }

        private void LeftClickRelease()
        {
            _activeState.OnLeftClickRelease();
        }

        private void RightClick()
        {
            _activeState.OnRightClick();
        }

        private void LeftShoulder()
        {
            _activeState.OnLeftShoulder();
        }

        private void TileNavigationKey(Vector2Int value)
        {
            // Navigation is ignored in DefaultState and for a zero vector.
            if (_activeState == DefaultState)
                return;

            if (value == Vector2Int.zero)
                return;

            var cameraController = CameraController.Instance;
            //Rotate value to camera
            value = value.RotateVector2Int((cameraController.gameObject.transform.eulerAngles.y + 89.00f));
            switch (_activeState.MapNavigationType)
            {
                case MapNavigationType.Building:
                    // No placed building sits at the returned coordinate when it is the active one
                    // and no building is there; the selection then stays.
                    var keyPressedStructure = PlacedBuildings.FirstOrDefault(b => FindNearestStructureOnDirection(value) == b.BaseTile.Coordinate);
                    // FirstOrDefault recomputes FindNearestStructureOnDirection for every placed
                    // building it tests.
                    if (keyPressedStructure == null || keyPressedStructure.BaseTile.Coordinate == _activeCoordinate)
                        return;

                    _activeCoordinate = keyPressedStructure.BaseTile.Coordinate;
                    cameraController.LookAt(
                        GridMap.GetWorldPositionOfTile(_activeCoordinate.x, _activeCoordinate.y));
                    _activeState.OnActiveTileChanged();
                    break;
                case MapNavigationType.Tile:
                default:
                    // In Tile mode the selection moves one tile per press. When GetTile returns
                    // null for the new coordinate, nothing changes.
                    var newCoord = _activeCoordinate + value;
                    if (GridMap.GetTile(newCoord) == null)
                        return;

                    _activeCoordinate = newCoord;
                    cameraController.LookAt(GridMap.GetWorldPositionOfTile(_activeCoordinate.x, _activeCoordinate.y));
                    _activeState.OnActiveTileChanged();
                    break;
            }
        }

        /// <summary>
        /// Considers only buildings that the active state's BuildingSelectCondition accepts. It
        /// keeps those strictly on the pressed side, then returns the base coordinate of the
        /// closest one by straight-line distance. If no building qualifies, it returns the active
        /// coordinate. For example, from (2,2) pressing (1,0) with buildings at (3,5) and (5,2)
        /// gives distances 3.16 and 3, so (5,2) is chosen. On equal distances the earlier building
        /// in PlacedBuildings wins.
        /// </summary>
        private Vector2Int FindNearestStructureOnDirection(Vector2Int direction)
        {
            var structures =
                from building in PlacedBuildings
                where _activeState.BuildingSelectCondition(building)
                select building;

            var sideStructures = new List<Structure>();
            
            // A non-zero x decides the side on its own, so a diagonal like (1,1) is treated as
            // right. The y axis is used only when x is zero. When both are zero, the list stays
            // empty.
            sideStructures = (direction.x switch
            {
                0 => direction.y switch
                {
                    < 0 => structures.Where(b => b.BaseTile.Coordinate.y < _activeCoordinate.y).ToList(),
                    > 0 => structures.Where(b => b.BaseTile.Coordinate.y > _activeCoordinate.y).ToList(),
                    _ => sideStructures
                },
                < 0 => structures.Where(b => b.BaseTile.Coordinate.x < _activeCoordinate.x).ToList(),
                > 0 => structures.Where(b => b.BaseTile.Coordinate.x > _activeCoordinate.x).ToList()
            });

            if (sideStructures.Count < 1)
            {
                return _activeCoordinate;
            }

            var closestStructure = sideStructures[0];

            for (var i = 1; i < sideStructures.Count; i++)
            {
                var structure = sideStructures[i];
                var otherCoordinate = structure.BaseTile.Coordinate;
                var closestCoordinate = closestStructure.BaseTile.Coordinate;
                var newDistance = Mathf.Sqrt((otherCoordinate.x - _activeCoordinate.x) *
                                             (otherCoordinate.x - _activeCoordinate.x) +
                                             (otherCoordinate.y - _activeCoordinate.y) *
                                             (otherCoordinate.y - _activeCoordinate.y));
                var closestDistance = Mathf.Sqrt((closestCoordinate.x - _activeCoordinate.x) *
                                                 (closestCoordinate.x - _activeCoordinate.x) +
                                                 (closestCoordinate.y - _activeCoordinate.y) *
                                                 (closestCoordinate.y - _activeCoordinate.y));

                if (newDistance < closestDistance)
                {
                    closestStructure = structure;
                }
            }

            return closestStructure.BaseTile.Coordinate;
        }

        private void TabClick()
        {
            // Holding Tab shows the tile bonus meshes and releasing it hides them, but only
            // outside BuildState.
            if (_activeState != BuildState)
                BuildState.EnableBonusMeshes();
        }

        private void TabCancel()
        {
            if (_activeState != BuildState)
                BuildState.DisableBonusMeshes();
        }


        //MapManager
        public Vector2Int GetActiveCoordinate() => _activeCoordinate;

        public void CloseAllHighlights()
        {
            foreach (var tile in GridMap.GetAllTiles())
            {
                tile.CloseHighlight();
            }
        }

        /// <summary>
        /// The end tile is drawn with the start tile excluded, so the two differ whenever at least
        /// two road tiles exist.
        /// </summary>
        public List<Tile> GetRandomPath()
        {
            var randomRoadTile = GetRandomRoadTile();
            return GridMap.FindPath(randomRoadTile, GetRandomRoadTile(randomRoadTile));
        }

        public Tile GetRandomRoadTile() => GridMap.GetAllTiles(StructureType.Road).PickRandom();


        public void EnlargeMap(Vector2Int size) => EnlargeMap(size.x, size.y);

        public Tile GetRandomRoadTile(Tile expect)
        {
            var tiles = GridMap.GetAllTiles(StructureType.Road);
            if (tiles.Contains(expect))
                tiles.Remove(expect);

            return tiles.PickRandom();
        }

        /// <summary>
        /// Unlike ChangeState, this calls OnReset rather than OnStateOver and does not run
        /// DefaultState.OnStart.
        /// </summary>
        public void SetDefaultState()
        {
            _activeState.OnReset();
            _activeState.SetPanelActive(false);
            _activeState = DefaultState;
        }

        /// <summary>
        /// The order is: end the old state, hide its panel, start the new state, then show its
        /// panel. In gamepad mode the active tile is then refreshed, because no mouse movement will
        /// trigger OnActiveTileChanged.
        /// </summary>
        public void ChangeState(GridState state)
        {
            _activeState.OnStateOver();
            _activeState.SetPanelActive(false);
            _activeState = state;

            _activeState.OnStart();
            _activeState.SetPanelActive(true);

            if (!InputManager.GamepadModeActive)
                return;

            // In gamepad mode with building navigation, the cursor jumps to the first selectable
            // building, when there is one.
            if (_activeState.MapNavigationType == MapNavigationType.Building && PlacedBuildings.Any(b => _activeState.BuildingSelectCondition(b)))
            {
                _activeCoordinate = PlacedBuildings.First(b => _activeState.BuildingSelectCondition(b)).BaseTile
                    .Coordinate;
            }

            _activeState.OnActiveTileChanged();
        }


        /// <summary>
        /// Spends one Environment resource first, then notifies the over-build listeners.
        /// </summary>
        public void OnOverbuild()
        {
            ResourceManager.Instance.SpendResource(Classes.CityResources.Environment);
            OverBuildEvents();
        }

        /// <summary>
        /// x and y are the tiles added on each side. For a 5x5 map enlarged by (1,1), the offset is
        /// (1,1), the new map is 7x7, and the pivot moves 8 units toward negative x and z.
        /// </summary>
        private void EnlargeMap(int x, int y)
        {
            var oldTileOffset = new[] { x, y };
            x *= 2;
            y *= 2;

            // The pivot changes before any tile world position is computed in the loop below.
            GridMap.Pivot -= new Vector3(CellSize / 2 * x, 0, CellSize / 2 * y);

            var oldMap = GridMap;

            var newMap = new GridMap(oldMap.Width + x, oldMap.Height + y, CellSize);
            var newSize = newMap.GetMapSize();

            var newGroundMap = new GameObject[newSize.x, newSize.y];
            var groundsParent = GameObject.Find("groundsParent");
            for (int i = 0; i < newSize.x; i++)
            {
                for (int j = 0; j < newSize.y; j++)
                {
                    // Cells outside the old map's rectangle, shifted by the offset, are new. In
                    // the 5x5 plus (1,1) example, indices 0 and 6 are new, and 1 to 5 map back to
                    // old 0 to 4.
                    if (i < oldTileOffset[0] || i >= oldMap.Width + oldTileOffset[0] || j < oldTileOffset[1] ||
                        j >= oldMap.Height + oldTileOffset[1])
                    {
                        Tile tile = new Tile(new Vector2Int(i, j), highlightObject);
                        newMap.Map[i, j] = tile;

                        // The integer Range excludes its maximum, so the drop height is 5 to 9 and
                        // the punch angle is -55 to 54 degrees. These values come from the shared
                        // Random state, not the map seed.
                        int dropHeight = Random.Range(5, 10);
                        int punchFactor = Random.Range(-55, 55);
                        // The same 0.01 downward offset as in GenerateMap, so new ground lines up
                        // with the existing ground.
                        var position = GridMap.GetWorldPositionOfTile(i, j) - Vector3.up * 0.01f;
                        var ground = Instantiate(grounds[Random.Range(0, grounds.Length)], groundsParent.transform);
                        ground.transform.position = position;
                        newGroundMap[i, j] = ground;

                        var punchDuration = Random.Range(0.8f, 2.0f);
                        var scaleDelay = Random.Range(0.1f, 0.6f);

                        var scaleTransform = ground.transform.GetChild(0);
                        scaleTransform.localScale = Vector3.zero;

                        // The ground grows from zero to 0.8 scale over 35% of the punch duration,
                        // after its own random delay. Meanwhile the z rotation punch runs for half
                        // the duration.
                        scaleTransform.DOScale(Vector3.one * 0.8f, punchDuration * 0.35f).SetEase(groundScaleCurve)
                            .SetDelay(scaleDelay);
                        ground.transform.DOPunchRotation(new Vector3(0, 0, punchFactor), punchDuration * 0.5f, 0, 0f);
                        // From() makes the ground fall from height dropHeight down to its place.
                        // The dust appears only once the fall ends.
                        ground.transform.DOMoveY(dropHeight, punchDuration, false).From().OnComplete(() =>
                        {
                            Instantiate(dustParticle, ground.transform.GetChild(0).transform);
                        });
                    }
                    else
                    {
                        // Old tiles get a new Tile with the shifted coordinate and the old tile
                        // passed in. Their ground object is reused, not recreated.
                        newMap.Map[i, j] =
                            new Tile(new Vector2Int(i, j), highlightObject,
                                oldMap.Map[i - oldTileOffset[0], j - oldTileOffset[1]]);

                        newGroundMap[i, j] = GroundMap[i - oldTileOffset[0], j - oldTileOffset[1]];
                    }
                }
            }

            // The new maps are assigned only after the loop, so GridMap still refers to the old
            // map while the loop runs.
            GroundMap = newGroundMap;
            GridMap = newMap;

            boardObject.transform.DOMove(GridMap.Pivot, 0.5f);
            boardObject.transform.DOScale(new Vector3(GridMap.Width / 20f, 1, GridMap.Height / 20f), 0.5f)
                .SetEase(groundScaleCurve);
            SoundManager.Instance.PlayClip(board, 1);
            SoundManager.Instance.PlayClip(grass, 1);
            CameraController.Instance.SetDefaultValues();
            // Listeners receive the new map size only after the camera has been reset.
            MapEnlargeEvents(GridMap.GetMapSize());
        }

        /// <summary>
        /// Rebuilds a saved map. It creates the tiles and ground, then reads mapData.tiles by the
        /// same index as GetAllTiles. That order must match the order GetData wrote, and the list
        /// must have at least one entry per tile.
        /// </summary>
        private void GenerateMap(MapData mapData)
        {
            var map = GridMap.Map;
            for (var i = 0; i < map.GetLength(0); i++)
            {
                for (var j = 0; j < map.GetLength(1); j++)
                {
                    var tile = new Tile(new Vector2Int(i, j), highlightObject);
                    map[i, j] = tile;
                }
            }

            seed = mapData.seed;

            var mapSize = GridMap.GetMapSize();

            GroundMap = new GameObject[mapSize.x, mapSize.y];
            // EnlargeMap later looks this object up by the name "groundsParent" to parent new
            // ground pieces.
            var groundsParent = new GameObject("groundsParent");
            for (var i = 0; i < mapSize.x; i++)
            {
                for (var j = 0; j < mapSize.y; j++)
                {
                    var position = GridMap.GetWorldPositionOfTile(i, j) - Vector3.up * 0.01f;
                    // Ground prefabs are picked at random here rather than read from the save.
                    var ground = Instantiate(grounds[Random.Range(0, grounds.Length)], groundsParent.transform);
                    ground.transform.position = position;
                    GroundMap[i, j] = ground;
                }
            }

            var allTiles = GridMap.GetAllTiles();

            var tileDatas = mapData.tiles;

            for (var i = 0; i < allTiles.Count; i++)
            {
                var tile = allTiles[i];
                var tData = tileDatas[i];
                if (tData.filled)
                {
                    // Only the base tile of a structure triggers Build; the structure's other
                    // tiles are saved as filled but are not built again.
                    if (tData.mainTile)
                    {
                        var placedBuilding =
                            BuildState.Build(tile.Coordinate, structures.First(s => s.id == tData.structureId),
                                tData.direction, true);
                        
                        // Buildings saved as system builds are built but left out of
                        // PlacedBuildings. This keeps them marked as system builds the next time
                        // GetData runs.
                        if (!tData.systemBuild)
                        {
                            placedBuilding.SystemBuild = tData.systemBuild;
                            PlacedBuildings.Add(placedBuilding);
                        }
                        placedBuilding.Pop = tData.gainedPop;
                    }
                }
                else
                {
                    // The three lists are read in parallel by index. Id 0 is a positive
                    // environment bonus, 1 a negative one and 2 a safety bonus; any other id is
                    // skipped.
                    for (var index = 0; index < tData.tileBonusesId.Count; index++)
                    {
                        var linkedTileCoordinate = new Vector2Int(tData.bonusesLinkedTileX[index], tData.bonusesLinkedTileY[index]);
                        switch (tData.tileBonusesId[index])
                        {
                            case 0:
                                tile.AddBonus(new PositiveEnvironmentBonus(), linkedTileCoordinate);
                                break;
                            case 1:
                                tile.AddBonus(new NegativeEnvironmentBonus(), linkedTileCoordinate);
                                break;
                            case 2:
                                tile.AddBonus(new SafetyBonus(), linkedTileCoordinate);
                                break;
                        }
                    }
                }
            }

            CameraController.Instance.SetDefaultValues();
        }

        /// <summary>
        /// Places the desk props, centres the active coordinate and connects the enlarge rule. It
        /// runs after either kind of map generation.
        /// </summary>
        private void SetVariables()
        {
            UpdateDeskPosition();
            _activeCoordinate = GridMap.GetMapSize() / 2;
            if (MapEnlargeActive)
            {
                switch (EnlargeType)
                {
                    case MapEnlargeType.Turn:
                        // Turn 1 is skipped. After that the map grows when turn % value equals 1;
                        // with a value of 3, that happens on turns 4, 7 and 10.
                        RunManager.OnTurnStartPermanentEvents.AddListener(() =>
                        {
                            var turn = RunManager.Instance.ActiveTurn;
                            if (turn == 1)
                                return;

                            if (turn % _mapEnlargeValue == 1)
                            {
                                EnlargeMap(_enlargeAmount);
                            }
                        });
                        break;
                    case MapEnlargeType.EmptyTile:
                    case MapEnlargeType.FilledRate:
                        // Both of these modes check after every card play, in OnCardPlay.
                        HandManager.Instance.AddCardPlayListener(this);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the empty tile count minus the threshold, floored at zero, as text; 12 empty
        /// tiles with a value of 4 gives "8". It returns an empty string outside EmptyTile mode or
        /// if the query throws.
        /// </summary>
        public string GetRemainingEmptyTileForEnlarge()
        {
            if (EnlargeType != MapEnlargeType.EmptyTile)
                return string.Empty;

            var emptyTiles = 0;
            try
            {
                emptyTiles = GridMap
                    .GetAllTiles()
                    .Where(t => !t.Filled)
                    .ToList().Count;
            }
            catch (System.Exception)
            {
                return string.Empty;
            }

            return Mathf.Clamp(emptyTiles - _mapEnlargeValue, 0, Mathf.Infinity).ToString();
        }

        /// <summary>
        /// Places the props at four times the map size on x and z; a 5x5 map gives (20, 0, 20).
        /// </summary>
        private void UpdateDeskPosition()
        {
            propsParent.transform.position = new Vector3(
                    GridMap.GetMapSize().x, 0, GridMap.GetMapSize().y)
                * 4;
        }

        /// <summary>
        /// Generates a new map from the seed. Random.state is saved, seeded from the seed's hash,
        /// and then restored at the end. With the same seed and the same generating rules, the same
        /// seeded steps run; other randomness in the game is left unaffected.
        /// </summary>
        private void GenerateMap()
        {
            var map = GridMap.Map;
            for (var i = 0; i < map.GetLength(0); i++)
            {
                for (var j = 0; j < map.GetLength(1); j++)
                {
                    var tile = new Tile(new Vector2Int(i, j), highlightObject);
                    map[i, j] = tile;
                }
            }

            if (seed == string.Empty)
                seed = UnityEngine.Random.Range(-99999, 99999).ToString();

            var oldState = Random.state;
            Random.InitState(seed.GetHashCode());
            var mapSize = GridMap.GetMapSize();
            var unlockCount = ProgressionManager.Instance.GetUnlockedList().Where(u => u.type == UnlockType.MainBuilding)
                .ToList().Count;

            // With no MainBuilding unlocks, the first entry is used. Any count past the array's
            // end uses the last entry.
            var mainStructure = mainStructures[Mathf.Clamp(unlockCount, 0, mainStructures.Length - 1)];
            // Integer division centres the structure; a 3x3 structure on a 5x5 map starts at
            // (1,1).
            var structurePosition = (mapSize - mainStructure.size) / 2;
            var structurePoints =
                GridMap.GetTileArea(structurePosition,
                    mainStructure.size.x, mainStructure.size.y);
            GroundMap = new GameObject[mapSize.x, mapSize.y];
            var groundsParent = new GameObject("groundsParent");
            for (var i = 0; i < mapSize.x; i++)
            {
                for (var j = 0; j < mapSize.y; j++)
                {
                    var position = GridMap.GetWorldPositionOfTile(i, j) - Vector3.up * 0.01f;
                    var ground = Instantiate(grounds[Random.Range(0, grounds.Length)], groundsParent.transform);
                    ground.transform.position = position;
                    GroundMap[i, j] = ground;
                }
            }

            // The main structure faces Up, and every neighbouring tile of its area gets a road
            // facing Down.
            BuildState.Build(structurePosition, mainStructure, Direction.Up, true);

            var neighbors = GridMap.GetTileAreaNeighbors(structurePoints, true);

            foreach (var neighbor in neighbors)
            {
                BuildState.Build(neighbor, road, Direction.Down, true);
            }

            foreach (var generatingStructure in generatingRules.structures)
            {
                var count = generatingStructure.useRandomCount
                    ? Random.Range(generatingStructure.minCount, generatingStructure.maxCount + 1)
                    : generatingStructure.count;

                // With usePercent, count is a percentage of all map tiles, divided by the
                // structure's area and truncated. For example, 20 on a 25 tile map gives 5 tiles;
                // a 1x2 structure then gets 2.5, truncated to 2.
                count = (int)(generatingStructure.usePercent
                    ? (count / 100.0f * (GridMap.GetMapSize().x * GridMap.GetMapSize().y)) /
                      (generatingStructure.structure.size.x * generatingStructure.structure.size.y)
                    : count);
                for (var i = 0; i < count; i++)
                {
                    // The direction stays Down unless the structure is rotatable and random
                    // direction is enabled.
                    var direction = !generatingStructure.structure.rotatable ||
                                    !generatingStructure.randomDirectionEnabled
                        ? Direction.Down
                        : GetRandomDirection();
                    var freeTileAreas =
                        GridMap.GetFreeTileAreas(
                            GridMap.GetRotatedSize(generatingStructure.structure.size, direction));
                    // When no free area fits the rotated size, this rule stops early and the next
                    // rule continues.
                    if (freeTileAreas.Count < 1)
                        break;

                    var position = freeTileAreas[Random.Range(0, freeTileAreas.Count)];
                    BuildState.Build(position, generatingStructure.structure, direction, true);
                }
            }

            Random.state = oldState;
            CameraController.Instance.SetDefaultValues();
        }

        public static Direction GetRandomDirection() => IntToDirection(Random.Range(0, 4));

        /// <summary>
        /// Maps 0 to 3 to Down, Right, Up and Left. Negative input keeps a negative remainder in
        /// C#, so -1 falls to the default, Down.
        /// </summary>
        public static Direction IntToDirection(int value) => (value % 4) switch
        {
            1 => Direction.Right,
            2 => Direction.Up,
            3 => Direction.Left,
            _ => Direction.Down
        };

        /// <summary>
        /// Steps one place through the cycle Down, Right, Up, Left; ChangeDirectionToLeft steps
        /// through the same cycle in reverse. GetDirectionAngle gives 90 degrees for each step of
        /// this cycle, starting with Down at 0.
        /// </summary>
        public static Direction ChangeDirectionToRight(Direction direction) => direction switch
        {
            Direction.Down => Direction.Right,
            Direction.Right => Direction.Up,
            Direction.Up => Direction.Left,
            Direction.Left => Direction.Down,
            _ => Direction.Right
        };

        public static Direction ChangeDirectionToLeft(Direction direction) => direction switch
        {
            Direction.Down => Direction.Left,
            Direction.Right => Direction.Down,
            Direction.Up => Direction.Right,
            Direction.Left => Direction.Up,
            _ => Direction.Left
        };

        internal static int GetDirectionAngle(Direction direction) => direction switch
        {
            Direction.Down => 0,
            Direction.Right => 90,
            Direction.Up => 180,
            Direction.Left => 270,
            _ => 0
        };

        /// <summary>
        /// The grid size comes from the save, so SetRule's starting size is not used.
        /// GenerateMap(data) already resets the camera; the call here follows SetVariables.
        /// </summary>
        public void Load(MapData data)
        {
            GridMap = new GridMap(data.x, data.y, CellSize);
            boardObject.transform.position = GridMap.Pivot;
            boardObject.transform.localScale =
                new Vector3(GridMap.Width / 20f, 1, GridMap.Height / 20f);
            GenerateMap(data);
            SetVariables();

            CameraController.Instance.SetDefaultValues();
        }

        /// <summary>
        /// Uses the width and height set by SetRule, so SetRule must run before this call.
        /// </summary>
        public void OnDataNull()
        {
            GridMap = new GridMap(_width, _height, CellSize);
            boardObject.transform.position = GridMap.Pivot;
            boardObject.transform.localScale =
                new Vector3(GridMap.Width / 20f, 1, GridMap.Height / 20f);
            GenerateMap();
            SetVariables();
        }

        /// <summary>
        /// Writes one TileData per tile, in GetAllTiles order, which GenerateMap(MapData) reads
        /// back in the same order.
        /// </summary>
        public MapData GetData()
        {
            var mapData = new MapData();

            var tileDatas = new List<TileData>();
            foreach (var tile in GridMap.GetAllTiles())
            {
                // mainTile is true for every tile whose GetBaseTile returns null, including empty
                // tiles. Load only reads it for filled tiles.
                var tileData = new TileData
                {
                    filled = tile.Filled,
                    mainTile = tile.GetBaseTile() == null
                };

                if (tile.Filled)
                {
                    var structure = tile.GetStructure();
                    tileData.structureId = structure.id;
                    tileData.gainedPop = structure.Pop;
                    tileData.systemBuild = !PlacedBuildings.Contains(structure);
                    tileData.direction = structure.Direction;
                }

                tileData.bonusesLinkedTileX = new List<int>();
                tileData.bonusesLinkedTileY = new List<int>();
                tileData.tileBonusesId = new List<int>();
                foreach (var tileBonus in tile.Bonuses)
                {
                    // The bonus Type is stored as an int, and Load maps 0, 1 and 2 back to bonus
                    // classes. The enum values must stay in line with those ids.
                    tileData.tileBonusesId.Add((int)tileBonus.Type);
                    tileData.bonusesLinkedTileX.Add(tileBonus.linkedTileCoordinate.x);
                    tileData.bonusesLinkedTileY.Add(tileBonus.linkedTileCoordinate.y);
                }
                
                tileDatas.Add(tileData);
            }

            mapData.tiles = tileDatas;
            mapData.seed = seed;

            mapData.x = GridMap.Width;
            mapData.y = GridMap.Height;

            return mapData;
        }

        /// <summary>
        /// Every value is copied from the rule, except generatingRules, which is replaced only when
        /// the rule supplies one.
        /// </summary>
        public void SetRule(MapRule rule)
        {
            _width = rule.startingSize.x;
            _height = rule.startingSize.y;
            MapEnlargeActive = rule.mapEnlargeActive;
            EnlargeType = rule.enlargeType;
            _mapEnlargeValue = rule.enlargeValue;
            _enlargeAmount = rule.enlargeSize;
            if (rule.generatingRule != null)
                generatingRules = rule.generatingRule;
        }

        /// <summary>
        /// In EmptyTile mode the map grows when empty tiles are at or below the value: 21 filled of
        /// 25 leaves 4, so a value of 4 enlarges it. In FilledRate mode the map grows when the fill
        /// percentage reaches the value: 21 of 25 is 84, which meets 80.
        /// </summary>
        public void OnCardPlay(Card card)
        {
            int totalTileCount = GridMap.GetAllTiles().Count;
            int filledTileCount = GridMap.GetAllTiles().Where(t => t.Filled).ToList().Count;
            var emptyTileCount = totalTileCount - filledTileCount;
            switch (EnlargeType)
            {
                case MapEnlargeType.EmptyTile:
                    if (_mapEnlargeValue >= emptyTileCount)
                    {
                        EnlargeMap(_enlargeAmount);
                    }

                    break;
                case MapEnlargeType.FilledRate:
                default:
                    if ((float)filledTileCount / totalTileCount * 100 >= _mapEnlargeValue)
                    {
                        EnlargeMap(_enlargeAmount);
                    }

                    break;
            }
        }

        /// <summary>
        /// Switching to gamepad re-centres the selection; switching back to the mouse leaves the
        /// coordinate for Update to overwrite.
        /// </summary>
        public void OnInputModuleChanged(bool gamepadModeActive)
        {
            if (gamepadModeActive)
            {
                _activeCoordinate = GridMap.GetMapSize() / 2;
            }
        }
    }
}

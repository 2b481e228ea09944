/*
 * Runs the city's ambient life: pooled humans and cars walking random paths, desk props unlocked
 * by progression, and large desk objects that shrink away as the map grows. Start subscribes to
 * map growth, population and level-up events, applies the current map size and fills the city.
 * After that, population changes add humans, level-ups add cars, and each map enlargement hides
 * outgrown objects and reroutes every walker. Walkers come from three pools and go back through
 * SetToPool, which also removes them from the active lists that GetAllActiveObjects reports.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using GridSystem;
using Interfaces;
using Environment;
using Classes;
using System.Linq;

namespace Managers
{
    public class EnvironmentManager : MonoBehaviour, IPopulationChangedEvent, ILevelUpEvent, IMapEnlargeEvent
    {
        #region Singleton
        public static EnvironmentManager Instance { get; private set; }
        #endregion

        #region Fields

        /// <summary>
        /// Holds every walking human, rare or not, and FillHuman compares its size with the
        /// population.
        /// </summary>
        private readonly List<Human> _activeHumans = new();
        private readonly List<Car> _activeCars = new();
        /// <summary>
        /// Marks which active humans came from the rare pool, so SetToPool can return each one to
        /// its own pool.
        /// </summary>
        private readonly HashSet<Human> _rareHumans = new();
        
        [SerializeField] private GameObject[] unlockProps;
        #region MapEnlargeObjectLimits
        [Header("Map Enlarge Object Limits")]
        [SerializeField] private GameObject mug;
        [SerializeField] private Vector2Int mugSizeLimit;
        [SerializeField] private GameObject rocket;
        [SerializeField] private Vector2Int rocketSizeLimit;
        [SerializeField] private GameObject drill;
        [SerializeField] private Vector2Int drillSizeLimit;
        [SerializeField] private GameObject phone;
        [SerializeField] private Vector2Int phoneSizeLimit;
        [SerializeField] private GameObject cookie;
        [SerializeField] private Vector2Int cookieSizeLimit;
        [SerializeField] private GameObject coin;
        [SerializeField] private Vector2Int coinSizeLimit;
        [SerializeField] private GameObject pen;
        [SerializeField] private Vector2Int penSizeLimit;
        [SerializeField] private GameObject globe;
        [SerializeField] private Vector2Int globeSizeLimit;
        [SerializeField] private GameObject[] chairs;
        [SerializeField] private Vector2Int chairsSizeLimit;
        #endregion
        #region Pools
        #region Lists
        [SerializeField] private List<Car> cars;
        [SerializeField] private List<Human> humans;
        [SerializeField] private List<Human> rareHumans;
        #endregion
        private Pool<Car> _carPool;
        private Pool<Human> _humanPool;
        private Pool<Human> _rareHumanPool;
        #endregion

        [SerializeField] private Car bus;
        #endregion

        #region Unity
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            _carPool = new Pool<Car>(cars, 5);
            _humanPool = new Pool<Human>(humans, 10);
            _rareHumanPool = new Pool<Human>(rareHumans, 10);
        }

        private void Start()
        {
            MapManager.Instance.AddMapEnlargeEvent(this);
            ResourceManager.Instance.AddPopulationChangedListener(this);
            CityLevelManager.Instance.AddLevelUpEventListener(this);

            // Applies the current size at start, so objects already past their limit are hidden
            // just as on a later enlargement.
            OnMapEnlarge(MapManager.Instance.GridMap.GetMapSize());
            UpdateProps();

            // Each object shows only when its PlayerPrefs key holds 1, and a missing key reads as
            // 0.
            rocket.SetActive(PlayerPrefs.GetInt("edu") == 1);
            drill.SetActive(PlayerPrefs.GetInt("ind") == 1);
            
            FillCity();
        }
        #endregion

        #region Props

        public void UpdateProps()
        {
            var unlockPropsCount = ProgressionManager.Instance.GetUnlockedList().Where(u => u.type == Enums.UnlockType.DeskObject).ToList().Count;
            for (var i = 0; i < unlockProps.Length; i++)
            {
                // The first N props are switched on, where N is the number of unlocked desk
                // objects; with 2 unlocks and 4 props, props 0 and 1 are on and 2 and 3 are off.
                unlockProps[i].SetActive(i + 1 <= unlockPropsCount);
            }
        }
        #endregion
        
        #region Pool
        public void StartRandomCarTour()
        {
            var car = _carPool.Get();
            car.SetPath(MapManager.Instance.GetRandomPath(), false);
            
            // Every start method follows the same steps: take a walker, give it a whole random
            // path, start its walk and track it.
            car.MoveNextTile();

            _activeCars.Add(car);
        }
        public void StartBusTour()
        {
            // The bus is a new instance, not taken from a pool, yet it is tracked with the pooled
            // cars and counts toward FillCar's target.
            var car = Instantiate(bus.gameObject).GetComponent<Car>();
            car.SetPath(MapManager.Instance.GetRandomPath(), false);
            
            car.MoveNextTile();

            _activeCars.Add(car);
        }
        public void StartRandomHuman()
        {
            var human = _humanPool.Get();
            human.SetPath(MapManager.Instance.GetRandomPath(), false);
            
            human.MoveNextTile();

            _activeHumans.Add(human);
        }
        public void StartRareRandomHuman()
        {
            var human = _rareHumanPool.Get();
            human.SetPath(MapManager.Instance.GetRandomPath(), false);
            
            human.MoveNextTile();

            _activeHumans.Add(human);
            _rareHumans.Add(human);
        }
        public void SetToPool(Car car)
        {
            car.gameObject.SetActive(false);
            _carPool.Set(car);
            _activeCars.Remove(car);
        }
        /// <summary>
        /// A human goes back to the pool it was taken from.
        /// </summary>
        public void SetToPool(Human human)
        {
            // HashSet.Remove both tests and clears the rare mark, so only humans started by
            // StartRareRandomHuman go back to the rare pool.
            human.gameObject.SetActive(false);
            (_rareHumans.Remove(human) ? _rareHumanPool : _humanPool).Set(human);
            _activeHumans.Remove(human);
        }

        public List<EnvironmentObject> GetAllActiveObjects()
        {
            // Builds a new list with cars first and then humans, so callers do not touch the
            // tracked lists.
            var activeObjects =  _activeCars.Cast<EnvironmentObject>().ToList();
            activeObjects.AddRange(_activeHumans);
            return activeObjects;
        }
        #endregion

        #region Reset

        public static void ResetHuman(Human human, Tile currentTile)
        {
            // Routes from the current tile to a random road tile, where the start methods take a
            // whole random path instead.
            human.SetPath(GridMap.FindPath(currentTile, MapManager.Instance.GetRandomRoadTile(currentTile)), true);
            human.MoveNextTile();
        }
        public static void ResetCar(Car car, Tile currentTile)
        {
            car.SetPath(GridMap.FindPath(currentTile, MapManager.Instance.GetRandomRoadTile(currentTile)), true);
            car.MoveNextTile();
        }
        #endregion


        #region Fill City

        public void FillCity()
        {
            FillHuman();
            FillCar();
        }

        private void ResetCity()
        {
            // Loops over copies so that any change to the active lists during OnReset or
            // MoveNextTile cannot break the iteration.
            foreach (var h in new List<Human>(_activeHumans))
            {
                h.OnReset();
                
                h.SetPath(MapManager.Instance.GetRandomPath(), false);
                h.MoveNextTile();
            }

            foreach (var c in new List<Car>(_activeCars))
            {
                c.OnReset();
                
                c.SetPath(MapManager.Instance.GetRandomPath(), false);
                c.MoveNextTile();
            }
        }

        private void FillHuman()
        {
            // The target is a quarter of the population by integer division, so 10 people give 2
            // humans; the loop only adds, so humans are not removed when population falls.
            while (_activeHumans.Count < ResourceManager.Instance.Population / 4)
            {
                // About one pass in a thousand also starts a rare human, which counts toward the
                // target, so the total can end one above it.
                if(Random.Range(0, 1000) == 0)
                    StartRareRandomHuman();
                StartRandomHuman();
            }
        }

        private void FillCar()
        {
            // Keeps one car fewer than the city level, so level 1 has no cars and level 4 has
            // three.
            while (_activeCars.Count < CityLevelManager.Instance.activeLevel - 1)
            {
                StartRandomCarTour();
            }
        }
        #endregion

        #region Interface Implementations
        public void OnPopulationChanged(int pop)
        {
            FillHuman();
        }

        public void OnLevelUp()
        {
            FillCar();
        }

        public void OnMapEnlarge(Vector2Int newSize)
        {
            HandleObjectForMapEnlarge(mugSizeLimit, newSize, mug);

            HandleObjectForMapEnlarge(globeSizeLimit, newSize, globe);

            HandleObjectForMapEnlarge(phoneSizeLimit, newSize, phone);

            HandleObjectForMapEnlarge(cookieSizeLimit, newSize, cookie);

            HandleObjectForMapEnlarge(coinSizeLimit, newSize, coin);

            HandleObjectForMapEnlarge(rocketSizeLimit, newSize, rocket);

            HandleObjectForMapEnlarge(drillSizeLimit, newSize, drill);

            HandleObjectForMapEnlarge(penSizeLimit, newSize, pen);

            foreach (var chair in chairs)
                HandleObjectForMapEnlarge(chairsSizeLimit, newSize, chair);

            ResetCity();
        }

        private static void HandleObjectForMapEnlarge(Vector2Int sizeLimit, Vector2Int newSize, GameObject gameObj)
        {
            // Hides only when the new size is larger than the limit on both axes; with a 25 by 25
            // limit, 26 by 26 hides the object but 26 by 25 does not, and nothing here shows it
            // again.
            if (sizeLimit.x < newSize.x && sizeLimit.y < newSize.y) //Turn off when enlarge
            {
                // DOTween shrinks the object to zero over one second and deactivates it only when
                // that finishes.
                gameObj.transform.DOScale(Vector3.zero, 1).OnComplete(() =>
                {
                    gameObj.SetActive(false);
                });
            }
        }
        #endregion
    }
}

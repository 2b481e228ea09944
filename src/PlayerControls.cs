/*
 * Builds the input actions in code. The constructor creates eight empty InputActionMaps and hands
 * each one to a struct whose constructor adds that map's named actions. It then records all eight
 * maps in _maps. Callers reach actions through the map properties, and Enable and Disable switch
 * every map on or off together.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The Input System wrapper for the project's input actions asset, in the shape of Unity's generated
/// class: one property per action map, each a struct with one InputAction per action.
/// </summary>
public class PlayerControls
{
    /// <summary>
    /// Holds all eight maps and is filled after the properties are set. Enable and Disable walk
    /// only this array, so a new map property must also be listed here.
    /// </summary>
    private readonly InputActionMap[] _maps;

    /// <summary>
    /// Each call makes new maps and actions, so two PlayerControls instances share no state and are
    /// enabled independently.
    /// </summary>
    public PlayerControls()
    {
        CameraInputs = new CameraInputsActions(new InputActionMap("CameraInputs"));
        CameraMouse = new CameraMouseActions(new InputActionMap("CameraMouse"));
        MapInputs = new MapInputsActions(new InputActionMap("MapInputs"));
        UIControls = new UIControlsActions(new InputActionMap("UIControls"));
        GamepadInputs = new GamepadInputsActions(new InputActionMap("GamepadInputs"));
        MainInputs = new MainInputsActions(new InputActionMap("MainInputs"));
        MainMenuWorldCanvas = new MainMenuWorldCanvasActions(new InputActionMap("MainMenuWorldCanvas"));
        DevConsole = new DevConsoleActions(new InputActionMap("DevConsole"));
        // Runs last because it reads the Map of each property, and each property must already be
        // assigned.
        _maps = new[]
        {
            CameraInputs.Map, CameraMouse.Map, MapInputs.Map, UIControls.Map,
            GamepadInputs.Map, MainInputs.Map, MainMenuWorldCanvas.Map, DevConsole.Map
        };
    }

    public CameraInputsActions CameraInputs { get; }
    public CameraMouseActions CameraMouse { get; }
    public MapInputsActions MapInputs { get; }
    public UIControlsActions UIControls { get; }
    public GamepadInputsActions GamepadInputs { get; }
    public MainInputsActions MainInputs { get; }
    public MainMenuWorldCanvasActions MainMenuWorldCanvas { get; }
    public DevConsoleActions DevConsole { get; }

    /// <summary>
    /// Enables each map in _maps order, so every action of all eight maps becomes active in one
    /// call.
    /// </summary>
    public void Enable()
    {
        foreach (var map in _maps) map.Enable();
    }

    /// <summary>
    /// The reverse of Enable: disables each map in the same order.
    /// </summary>
    public void Disable()
    {
        foreach (var map in _maps) map.Disable();
    }

    /// <summary>
    /// The action structs only hold references to the map and to its actions, which are classes, so
    /// a copy of a struct still points at the same InputAction objects.
    /// </summary>
    public struct CameraInputsActions
    {
        /// <summary>
        /// Input System's AddAction throws on a duplicate name within the map or on an enabled map.
        /// Neither case arises here, because the outer constructor passes a freshly made map.
        /// </summary>
        public CameraInputsActions(InputActionMap map)
        {
            Map = map;
            Movement = map.AddAction("Movement");
            DpadMove = map.AddAction("DpadMove");
            Zoom = map.AddAction("Zoom");
            Rotate = map.AddAction("Rotate");
            HorizontalRotate = map.AddAction("HorizontalRotate");
            PovKey = map.AddAction("PovKey");
            ResetCamera = map.AddAction("ResetCamera");
        }

        /// <summary>
        /// The same map instance the outer class lists in _maps.
        /// </summary>
        public InputActionMap Map { get; }
        public InputAction Movement { get; }
        public InputAction DpadMove { get; }
        public InputAction Zoom { get; }
        public InputAction Rotate { get; }
        public InputAction HorizontalRotate { get; }
        public InputAction PovKey { get; }
        public InputAction ResetCamera { get; }
    }

    /// <summary>
    /// Kept as its own map, so it is enabled and disabled with the others through _maps, not on its
    /// own.
    /// </summary>
    public struct CameraMouseActions
    {
        /// <summary>
        /// Assigns every get-only property, as a struct constructor must before it returns.
        /// </summary>
        public CameraMouseActions(InputActionMap map)
        {
            Map = map;
            MovementMouse = map.AddAction("MovementMouse");
            ZoomMouse = map.AddAction("ZoomMouse");
            RotateMouse = map.AddAction("RotateMouse");
            HorizontalRotateMouse = map.AddAction("HorizontalRotateMouse");
        }

        public InputActionMap Map { get; }
        public InputAction MovementMouse { get; }
        public InputAction ZoomMouse { get; }
        public InputAction RotateMouse { get; }
        public InputAction HorizontalRotateMouse { get; }
    }

    /// <summary>
    /// Its six actions are enabled and disabled as one unit with this map.
    /// </summary>
    public struct MapInputsActions
    {
        public MapInputsActions(InputActionMap map)
        {
            Map = map;
            LeftClick = map.AddAction("LeftClick");
            RightClick = map.AddAction("RightClick");
            LeftShoulder = map.AddAction("LeftShoulder");
            Tab = map.AddAction("Tab");
            Cancel = map.AddAction("Cancel");
            TileNavigation = map.AddAction("TileNavigation");
        }

        public InputActionMap Map { get; }
        public InputAction LeftClick { get; }
        public InputAction RightClick { get; }
        public InputAction LeftShoulder { get; }
        public InputAction Tab { get; }
        public InputAction Cancel { get; }
        public InputAction TileNavigation { get; }
    }

    /// <summary>
    /// Enter also exists in DevConsole, and BackKey exists in MainMenuWorldCanvas. Names only need
    /// to be unique within one map, so these are separate InputAction objects.
    /// </summary>
    public struct UIControlsActions
    {
        public UIControlsActions(InputActionMap map)
        {
            Map = map;
            Quote = map.AddAction("Quote");
            Hide = map.AddAction("Hide");
            Enter = map.AddAction("Enter");
            MayorButton = map.AddAction("MayorButton");
            PlayerUINavigationKey = map.AddAction("PlayerUINavigationKey");
            LeftTab = map.AddAction("LeftTab");
            RightTab = map.AddAction("RightTab");
            UpArrow = map.AddAction("UpArrow");
            DownArrow = map.AddAction("DownArrow");
            BackKey = map.AddAction("BackKey");
        }

        public InputActionMap Map { get; }
        public InputAction Quote { get; }
        public InputAction Hide { get; }
        public InputAction Enter { get; }
        public InputAction MayorButton { get; }
        public InputAction PlayerUINavigationKey { get; }
        public InputAction LeftTab { get; }
        public InputAction RightTab { get; }
        public InputAction UpArrow { get; }
        public InputAction DownArrow { get; }
        public InputAction BackKey { get; }
    }

    /// <summary>
    /// The three AnyKey actions sit in the same map as the direction, A and X actions, so they are
    /// always toggled together.
    /// </summary>
    public struct GamepadInputsActions
    {
        public GamepadInputsActions(InputActionMap map)
        {
            Map = map;
            GamepadAnyKey = map.AddAction("GamepadAnyKey");
            KeyboardAnyKey = map.AddAction("KeyboardAnyKey");
            MouseAnyKey = map.AddAction("MouseAnyKey");
            Left = map.AddAction("Left");
            Right = map.AddAction("Right");
            Up = map.AddAction("Up");
            Down = map.AddAction("Down");
            A = map.AddAction("A");
            X = map.AddAction("X");
            UIAdditional = map.AddAction("UIAdditional");
        }

        public InputActionMap Map { get; }
        public InputAction GamepadAnyKey { get; }
        public InputAction KeyboardAnyKey { get; }
        public InputAction MouseAnyKey { get; }
        public InputAction Left { get; }
        public InputAction Right { get; }
        public InputAction Up { get; }
        public InputAction Down { get; }
        public InputAction A { get; }
        public InputAction X { get; }
        public InputAction UIAdditional { get; }
    }

    /// <summary>
    /// Holds three actions and is created sixth, so it comes sixth in _maps.
    /// </summary>
    public struct MainInputsActions
    {
        public MainInputsActions(InputActionMap map)
        {
            Map = map;
            Escape = map.AddAction("Escape");
            Pause = map.AddAction("Pause");
            Control = map.AddAction("Control");
        }

        public InputActionMap Map { get; }
        public InputAction Escape { get; }
        public InputAction Pause { get; }
        public InputAction Control { get; }
    }

    /// <summary>
    /// Its BackKey is a separate action from the one in UIControls, even though both have the same
    /// name.
    /// </summary>
    public struct MainMenuWorldCanvasActions
    {
        public MainMenuWorldCanvasActions(InputActionMap map)
        {
            Map = map;
            Play = map.AddAction("Play");
            Settings = map.AddAction("Settings");
            Credits = map.AddAction("Credits");
            Quit = map.AddAction("Quit");
            Leaderboard = map.AddAction("Leaderboard");
            BackKey = map.AddAction("BackKey");
        }

        public InputActionMap Map { get; }
        public InputAction Play { get; }
        public InputAction Settings { get; }
        public InputAction Credits { get; }
        public InputAction Quit { get; }
        public InputAction Leaderboard { get; }
        public InputAction BackKey { get; }
    }

    /// <summary>
    /// Enter, Up and Down repeat names from UIControls and GamepadInputs. Each is a separate action
    /// in this map.
    /// </summary>
    public struct DevConsoleActions
    {
        public DevConsoleActions(InputActionMap map)
        {
            Map = map;
            Enter = map.AddAction("Enter");
            Up = map.AddAction("Up");
            Down = map.AddAction("Down");
        }

        public InputActionMap Map { get; }
        public InputAction Enter { get; }
        public InputAction Up { get; }
        public InputAction Down { get; }
    }
}

/*
 * Drives the game from typed commands in place of a human player. Start resets the engine, input,
 * Steam and asset state, loads scene 0 and runs half a second. Execute splits a line, dispatches
 * it through Command, then advances game time and releases any keys the command held. Objects are
 * named by the slash paths that PathOf builds and Screen prints, and Find resolves such paths back
 * to objects. Input reaches the game as EventSystem pointer events, reflected OnMouse messages and
 * raised input actions, with _hovered and _held carrying pointer and key state from one command to
 * the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GridSystem;
using GridSystem.Structures;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Does the engine's part for a player: loads the scenes, runs the frames and turns typed
    /// commands into the player's input. Each command is followed by 0.5 s of game time.
    /// </summary>
    public class Player
    {
        private const float CommandTime = 0.5f;
        /// <summary>
        /// The object the simulated pointer is over; it stays set across commands, so hovering it
        /// again sends no new enter events.
        /// </summary>
        private GameObject _hovered;
        /// <summary>
        /// Actions Key pressed with a value; Execute releases them once the command's time has run.
        /// </summary>
        private List<InputAction> _held = new();

        public bool Ended { get; private set; }

        public void Start()
        {
            Engine.Reset();
            InputSystem.StandInReset();
            Steamworks.SteamStandIn.Reset();
            Kit.Clear();
            Assets.Clear();
            Engine.SceneBuilder = Scenes.Build;
            Scenes.Orders();
            Engine.LoadScene(0);
            Engine.RunFor(CommandTime);
            // A scene that quits during its first half second ends the session before any command
            // runs.
            Ended = Engine.QuitRequested;
        }

        /// <summary>Runs one typed command; false once the program should end.</summary>
        public bool Execute(string line)
        {
            // At most three parts, so the last argument keeps its spaces: "type Name hello world"
            // gives args "Name" and "hello world".
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || Ended)
            {
                // A blank line does nothing and runs no time.
                return !Ended;
            }

            try
            {
                if (!Command(parts[0], parts.Skip(1).ToArray()))
                {
                    Ended = true;
                    return false;
                }
            }
            catch (PlayerError e)
            {
                // A command error is printed and play goes on; the time below still runs.
                Console.WriteLine("error: " + e.Message);
            }
            catch (Exception e)
            {
                // Any other exception is handed to the engine's reporting rather than stopping the
                // session.
                Engine.ReportException(e);
            }

            // A wait runs only its own time, so "wait 2" advances 2 s in all, not 2.5 s.
            if (parts[0] != "wait")
            {
                Engine.RunFor(CommandTime);
            }

            // Released after the time has run, so a stick or WASD value is held for the whole half
            // second.
            _held.ForEach(a => a.StandInRelease());
            _held.Clear();

            Ended = Engine.QuitRequested;
            return !Ended;
        }

        private bool Command(string name, string[] args)
        {
            switch (name)
            {
                case "screen":
                    Screen();
                    break;
                case "click":
                    Click(Find(Arg(args, 0)));
                    break;
                case "hover":
                    Hover(Find(Arg(args, 0)));
                    break;
                case "type":
                    var field = Component<TMP_InputField>(Find(Arg(args, 0)));
                    if (!field.StandInType(args.Length > 1 ? args[1] : ""))
                    {
                        throw new PlayerError(args[0] + " does not take text");
                    }

                    break;
                case "set":
                    Set(Find(Arg(args, 0)), Arg(args, 1));
                    break;
                case "key":
                    // This replaces the held list, which the previous Execute has already released
                    // and emptied.
                    _held = Key(Arg(args, 0), args.Length > 1 ? args[1] : null);
                    break;
                case "tile":
                case "point":
                    // Both move the pointer to the tile; only "tile" also clicks it.
                    Tile(Number(Arg(args, 0)), Number(Arg(args, 1)), name == "tile");
                    break;
                case "wait":
                    Engine.RunFor(Number(Arg(args, 0)));
                    break;
                case "quit":
                    return false;
                default:
                    throw new PlayerError("unknown command " + name);
            }

            return true;
        }

        private static string Arg(string[] args, int index)
        {
            if (args.Length <= index)
            {
                throw new PlayerError("missing argument");
            }

            return args[index];
        }

        private static float Number(string text)
        {
            // Invariant culture, so the decimal mark is always a dot; NumberStyles.Float also
            // accepts forms such as "1e-3".
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                throw new PlayerError("not a number: " + text);
            }

            return value;
        }

        private static T Component<T>(GameObject go) where T : Component
        {
            // Only the named object itself is searched, not its children or parents.
            var component = go.GetComponent<T>();
            if (component == null)
            {
                throw new PlayerError(go.name + " has no " + typeof(T).Name);
            }

            return component;
        }

        // ---- screen ----

        private static IEnumerable<Transform> ActiveChildren(Transform parent)
        {
            // A null parent stands for the scene roots, so the whole hierarchy can be walked from
            // here.
            var children = parent == null
                ? Engine.Roots.Select(g => g.transform)
                : parent.Cast<Transform>();
            return children.Where(t => t.gameObject.activeInHierarchy);
        }

        /// <summary>The segment of a path: the name, and #n when active siblings share it.</summary>
        private static string Segment(Transform t)
        {
            var same = ActiveChildren(t.parent).Where(s => s.name == t.name).ToList();
            // The index is 1-based among active siblings: a second active "Slot" beside another
            // prints as "Slot#2", while a lone one stays "Slot".
            return same.Count > 1 ? t.name + "#" + (same.IndexOf(t) + 1) : t.name;
        }

        public static string PathOf(Transform t)
        {
            return t.parent == null ? Segment(t) : PathOf(t.parent) + "/" + Segment(t);
        }

        private static void Screen()
        {
            foreach (var root in ActiveChildren(null).ToList())
            {
                Print(root);
            }

            // The map, a line a row from y = 0: the first letter of the structure on a tile (small
            // for trees and rocks), else + - s for a positive environment, negative environment or
            // safety bonus, else '.'.
            var map = MapManager.Instance ? MapManager.Instance.GridMap : null;
            // The null check sits in the loop condition, so a scene without a MapManager prints no
            // map lines.
            for (var y = 0; map != null && y < map.Height; y++)
            {
                var row = Enumerable.Range(0, map.Width).Select(x => map.Map[x, y]).Select(tile =>
                    tile.GetStructure() ? Letter(tile.GetStructure()) : tile.Bonuses.Count == 0 ? '.' : "+-s"[(int)tile.Bonuses[0].Type]);
                Console.WriteLine($"Map/{y}: {string.Concat(row)}");
            }
        }

        private static char Letter(Structure structure)
        {
            var letter = structure.name[0];
            // Structures of type None show in lower case, so the map tells them apart from
            // buildings and roads.
            return structure.structureType == Enums.StructureType.None ? char.ToLower(letter) : letter;
        }

        private static void Print(Transform t)
        {
            // A camera that is off draws nothing: the hand under the UI camera is not on the screen.
            if (t.TryGetComponent(out Camera camera) && !camera.enabled) return;
            // An object with nothing to show prints no line, but its active children are still
            // visited.
            var line = Describe(t.gameObject);
            if (line != null)
            {
                Console.WriteLine(line);
            }

            foreach (var child in ActiveChildren(t).ToList())
            {
                Print(child);
            }
        }

        private static string Describe(GameObject go)
        {
            var path = PathOf(go.transform);
            // The checks run in order and the first matching component decides the line, so an
            // input field shows its text and not the labels under it.
            if (go.TryGetComponent(out TMP_InputField input)) return $"{path}: \"{input.text}\"";
            if (go.TryGetComponent(out TMP_Dropdown dropdown))
            {
                // A value past the end of the option list shows the number with no option text.
                var option = dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "";
                return $"{path}: {dropdown.value} {option}";
            }

            // A gamepad button prompt is shown by its sprite's name.
            if (go.TryGetComponent(out UI.UIParticles.UIGamepadButton _)) return $"{path}: glyph {go.GetComponent<Image>().sprite.name}";
            if (go.TryGetComponent(out Toggle toggle)) return $"{path}: {(toggle.isOn ? "on" : "off")}";
            if (go.TryGetComponent(out Slider slider)) return $"{path}: {slider.value.ToString(CultureInfo.InvariantCulture)}";
            // A camera (Print skips one that is off): where it stands and its rotation (Euler angles in degrees).
            if (go.TryGetComponent(out Camera _))
            {
                return $"{path}: position {Xyz(go.transform.position)} rotation {Xyz(go.transform.eulerAngles)}";
            }

            // The coin: clicked to flip, with the side its animator last played.
            if (go.TryGetComponent(out UI.FlipCoinButtonHandler _)) return $"[{path}] {go.transform.parent.GetComponent<Animator>().CurrentState}";
            // A button shows in brackets, with " x" appended when it is not interactable.
            if (go.TryGetComponent(out Button button)) return button.interactable ? $"[{path}]" : $"[{path} x]";
            if (go.TryGetComponent(out TMP_Text text) && text.enabled && !string.IsNullOrWhiteSpace(text.text))
            {
                // Line breaks become " / " so that each object keeps to one output line.
                return $"{path}: {text.text.Replace("\n", " / ")}";
            }

            // An image shows a state by its fill (the trouble meter) or its tint (red alerts, stars).
            if (go.TryGetComponent(out Image image) && image.enabled && image.color.a > 0f)
            {
                // "0.##" shows at most two decimals: a fill of 0.456 prints as 0.46.
                if (image.fillAmount < 1f) return $"{path}: fill {image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture)}";
                // A red alert light shows white when lit, gray when not.
                if (image.color != Color.white || go.name == "RedAlert") return $"{path}: {Tint(image.color)}";
            }

            return null;
        }

        private static string Xyz(Vector3 v)
        {
            // Adding 0 turns a rounded -0 into 0.
            var parts = new[] { v.x, v.y, v.z }.Select(f => (MathF.Round(f, 1) + 0f).ToString(CultureInfo.InvariantCulture));
            return "(" + string.Join(", ", parts) + ")";
        }

        /// <summary>
        /// The keys are matched by exact color equality; any other color prints as Color's own
        /// string.
        /// </summary>
        private static readonly Dictionary<Color, string> TintNames = new()
        {
            [Color.white] = "white", [Color.gray] = "gray", [Color.yellow] = "yellow", [Color.green] = "green",
            [Color.red] = "red", [Color.black] = "black"
        };

        private static string Tint(Color color) => TintNames.TryGetValue(color, out var name) ? name : color.ToString();

        // ---- finding objects ----

        private static IEnumerable<Transform> AllActive()
        {
            // Children are pushed in reverse so that they pop in sibling order, giving a
            // depth-first walk in the same order Screen prints.
            var stack = new Stack<Transform>(ActiveChildren(null).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t;
                foreach (var child in ActiveChildren(t).Reverse())
                {
                    stack.Push(child);
                }
            }
        }

        private static (string name, int index) Split(string segment)
        {
            var hash = segment.LastIndexOf('#');
            // A '#' must follow at least one character and be followed by a number: "c#2" gives
            // ("c", 2), while "#2" and "a#x" are taken whole with index 0.
            return hash > 0 && int.TryParse(segment.Substring(hash + 1), out var n)
                ? (segment.Substring(0, hash), n)
                : (segment, 0);
        }

        /// <summary>
        /// A unique active name, or a path a/b/c from any object named a down its children; c#2
        /// is the second active child named c.
        /// </summary>
        public static GameObject Find(string spec)
        {
            var segments = spec.Split('/');
            var (first, firstIndex) = Split(segments[0]);
            // The first segment matches any active object named so, at any depth, not only a root.
            var found = AllActive().Where(t => t.name == first).ToList();
            if (firstIndex > 0)
            {
                // With an index, the nth match in depth-first order is taken; too few matches
                // leave the list empty.
                found = found.Count >= firstIndex ? new List<Transform> { found[firstIndex - 1] } : new List<Transform>();
            }

            foreach (var segment in segments.Skip(1))
            {
                var (name, index) = Split(segment);
                // Each later segment looks only at direct active children; index 0 keeps every
                // child of that name, so an ambiguous path shows up as more than one result.
                found = found.SelectMany(t =>
                {
                    var named = ActiveChildren(t).Where(c => c.name == name).ToList();
                    return index == 0 ? named : named.Skip(index - 1).Take(1);
                }).ToList();
            }

            if (found.Count == 0)
            {
                throw new PlayerError("no active object " + spec);
            }

            if (found.Count > 1)
            {
                // Only the first four candidate paths are listed.
                throw new PlayerError($"{spec} names {found.Count} objects: " +
                                      string.Join(", ", found.Take(4).Select(t => PathOf(t))));
            }

            return found[0].gameObject;
        }

        // ---- input ----

        private static PointerEventData Pointer()
        {
            // A new event is made for each call, always with the left button at the engine's
            // current mouse position, which only Tile moves.
            return new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = Engine.MousePosition,
            };
        }

        private void Hover(GameObject target)
        {
            if (_hovered == target)
            {
                return;
            }

            if (_hovered != null)
            {
                // The old object gets both the EventSystem exit and the OnMouseExit message before
                // the new one gets its enter events.
                ExecuteEvents.Execute(_hovered, Pointer(), ExecuteEvents.pointerExitHandler);
            }

            if (_hovered != null)
            {
                MouseMessage(_hovered, "OnMouseExit");
            }

            _hovered = target;
            // The raycaster is told the hovered object too, so code that raycasts the UI sees the
            // same target.
            GraphicRaycaster.Hovered = target;
            MouseMessage(target, "OnMouseEnter");
            // GetEventHandler searches the object and then its parents, so the enter event reaches
            // the nearest object that handles it.
            var handler = ExecuteEvents.GetEventHandler<IPointerEnterHandler>(target);
            if (handler != null)
            {
                ExecuteEvents.Execute(handler, Pointer(), ExecuteEvents.pointerEnterHandler);
            }
        }

        private void Click(GameObject target)
        {
            // A click hovers first, so pointer-enter effects have run before down, up and click
            // arrive.
            Hover(target);
            var down = ExecuteEvents.GetEventHandler<IPointerDownHandler>(target);
            if (down != null)
            {
                ExecuteEvents.Execute(down, Pointer(), ExecuteEvents.pointerDownHandler);
            }

            var up = ExecuteEvents.GetEventHandler<IPointerUpHandler>(target);
            if (up != null)
            {
                ExecuteEvents.Execute(up, Pointer(), ExecuteEvents.pointerUpHandler);
            }

            // Scripts on 3D objects (card slots, the coin, the mayor button) hear the mouse as
            // OnMouseDown, as the engine sends it to the collider under the pointer.
            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            // OnMouseDown is sent even when a click handler exists, since it is the first operand
            // of the &&. The error comes after the down and up events have already been sent.
            if (!MouseMessage(target, "OnMouseDown") && click == null)
            {
                throw new PlayerError(target.name + " takes no click");
            }

            if (click != null)
            {
                ExecuteEvents.Execute(click, Pointer(), ExecuteEvents.pointerClickHandler);
            }
        }

        private static bool MouseMessage(GameObject target, string message)
        {
            var sent = false;
            foreach (var behaviour in target.GetComponents<MonoBehaviour>())
            {
                // The method must take no parameters; private ones are found too, as the engine's
                // own messages are.
                var method = behaviour.GetType().GetMethod(message,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                // Disabled or inactive behaviours are skipped, as the engine skips them for mouse
                // messages.
                if (method == null || !behaviour.isActiveAndEnabled)
                {
                    continue;
                }

                // Counted as sent even if the method then throws.
                sent = true;
                try
                {
                    method.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    // The exception is reported and the remaining behaviours still get the
                    // message.
                    Engine.ReportException(e.InnerException);
                }
            }

            return sent;
        }

        private static void Set(GameObject target, string value)
        {
            if (target.TryGetComponent(out Slider slider))
            {
                slider.value = Number(value);
            }
            else if (target.TryGetComponent(out Toggle toggle))
            {
                // Any value other than "on" turns the toggle off.
                toggle.isOn = value == "on";
            }
            else if (target.TryGetComponent(out TMP_Dropdown dropdown))
            {
                // The cast drops the fraction: "2.7" selects option 2.
                dropdown.value = (int)Number(value);
            }
            else
            {
                throw new PlayerError(target.name + " is not a slider, toggle or dropdown");
            }
        }

        /// <summary>
        /// Raises the action on every live PlayerControls. A key with a value (a stick, WASD, the
        /// mouse or wheel) is held at it for the command's time; these held actions are returned.
        /// </summary>
        private static List<InputAction> Key(string name, string value)
        {
            object parsed = null;
            if (value != null)
            {
                var xy = value.Split(',');
                // "0.5,-1" becomes a Vector2 (0.5, -1) and "1" a float 1; three parts such as
                // "1,2,3" fall through to Number, which rejects them.
                parsed = xy.Length == 2 ? new Vector2(Number(xy[0]), Number(xy[1])) : Number(value);
            }

            // Every live PlayerControls has its own maps, as every enabled binding reacts to a key.
            var actions = InputSystem.ListEnabledActions()
                .Where(a => a.actionMap != null && a.actionMap.name + "." + a.name == name)
                .ToList();
            if (actions.Count == 0)
            {
                throw new PlayerError("no enabled action " + name);
            }

            foreach (var action in actions)
            {
                if (parsed == null)
                {
                    // With no value the action fires once and nothing stays held.
                    action.StandInRaise(null);
                }
                else
                {
                    action.StandInPress(parsed);
                }
            }

            // Only valued actions come back, to be released by Execute.
            return parsed == null ? new List<InputAction>() : actions;
        }

        private static void Tile(float x, float y, bool click)
        {
            var camera = Camera.main;
            // The coordinates are truncated to whole tiles, so "tile 2.9 3" is tile (2, 3).
            if (camera == null || !Scenes.TileWorldPosition((int)x, (int)y, out var world))
            {
                throw new PlayerError($"no map tile {x} {y}");
            }

            Engine.MousePosition = camera.WorldToScreenPoint(world);
            // One frame runs with the pointer over the tile so the map's hover logic sees it
            // before any click.
            Engine.Frame();
            if (click)
            {
                // The left button is bound to MapInputs.LeftClick: pressed and released over the tile.
                Engine.MouseLeftPressedFrame = Time.frameCount + 1;
                Engine.Frame();
                Key("MapInputs.LeftClick", null);
                Engine.MouseLeftReleasedFrame = Time.frameCount + 1;
            }
        }
    }

    /// <summary>
    /// Thrown for the player's own mistakes; Execute prints the message instead of reporting it as
    /// a game exception.
    /// </summary>
    public class PlayerError : Exception
    {
        public PlayerError(string message) : base(message)
        {
        }
    }
}

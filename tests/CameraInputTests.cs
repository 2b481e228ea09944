/*
 * Tests steer the camera rig and the input mode with key, pointer and wait lines passed to
 * PlayerHarness. They compare the rig's position with private bounds read through Kit.Get, or with
 * the "MainCamera: " line printed by a "screen" command. Gamepad tests check the printed glyph
 * lines and the active map coordinate that the pad moves, then switch back by mouse or keyboard.
 * Other tests check that the console and panels freeze the rig, and when the point-of-view camera
 * turns on.
 */
using System.Linq;
using CameraControl;
using CardSystem;
using Environment;
using GridSystem;
using Managers;
using Player;
using UI;
using UI.UIPanels;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>The camera, and switching between mouse and gamepad.</summary>
    public class CameraInputTests
    {
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        /// <summary>
        /// This property hides UnityEngine.Camera inside the class, so the type is written in full
        /// where it is needed.
        /// </summary>
        private static CameraController Camera => CameraController.Instance;

        /// <summary>The ground point the camera rig stands on.</summary>
        private static Vector3 Rig => Camera.transform.position;

        /// <summary>
        /// Drops carriage returns, then takes the last line starting "MainCamera: ", which is the
        /// one from the latest "screen". Last throws if no such line was printed.
        /// </summary>
        private static string CameraLine(string output) =>
            output.Replace("\r", "").Split('\n').Last(l => l.StartsWith("MainCamera: "));

        /// <summary>
        /// Reads a private Vector2 bound: its x limits the rig's world x and its y the rig's world
        /// z, as the checks below use them.
        /// </summary>
        private static Vector2 Bound(string field) => Kit.Get<Vector2>(Camera, field);

        [Fact]
        public void CameraPansWithinTheMapAndResets()
        {
            // "screen" is appended so the starting camera line is printed with the run.
            var start = CameraLine(PlayerHarness.Play(NewRun.Append("screen").ToArray()));

            var output = PlayerHarness.Continue(new[] { "key CameraInputs.Movement 1,0", "wait 1", "screen" });
            Assert.NotEqual(start, CameraLine(output));
            Assert.InRange(Rig.x, Bound("_minPos").x, Bound("_maxPos").x);
            Assert.InRange(Rig.z, Bound("_minPos").y, Bound("_maxPos").y);

            output = PlayerHarness.Continue(new[] { "key CameraInputs.ResetCamera", "screen" });
            // Reset must give back the exact printed line, not just a nearby position.
            Assert.Equal(start, CameraLine(output));
        }

        [Fact]
        public void GamepadChoosesACardAndBuildsIt()
        {
            PlayerHarness.Play(NewRun);
            // GamepadAnyKey switches to gamepad mode, and "screen" prints the glyphs before Right
            // and A pick a card.
            var output = PlayerHarness.Continue(new[] { "key GamepadInputs.GamepadAnyKey", "screen", "key GamepadInputs.Right", "key GamepadInputs.A" });
            Assert.Contains("NextDayButton/UiGamepadButtons: glyph UIControls.Enter", output);
            Assert.Contains("UICamera/UiGamepadButtons#2: glyph GamepadInputs.Right", output);
            Assert.DoesNotContain("exception:", output);

            // The second card, a House, waits for a tile; the pad walks from the centre to a free one.
            var hand = HandManager.Instance;
            var house = hand.Hand[1];
            var map = MapManager.Instance;
            Assert.True(hand.HoldingAnything);
            var tile = map.GridMap.GetTile(map.GetActiveCoordinate());
            // Steps the active coordinate by 0,-1 and reads the tile again until it is buildable
            // and empty.
            while (!tile.CanBuild() || tile.GetStructure() != null)
            {
                PlayerHarness.Continue(new[] { "key MapInputs.TileNavigation 0,-1" });
                tile = map.GridMap.GetTile(map.GetActiveCoordinate());
            }

            PlayerHarness.Continue(new[] { "key MapInputs.LeftClick" });
            Assert.Equal("House(Clone)", tile.GetStructure()?.name);
            Assert.DoesNotContain(house, hand.Hand);
        }

        [Fact]
        public void DpadStepsATileAndMovementStopsAtTheBoundsWhichGrowWithTheMap()
        {
            PlayerHarness.Play(NewRun);
            var start = Rig;
            PlayerHarness.Continue(new[] { "key CameraInputs.DpadMove 1,0" });
            // One dpad step moves the rig 8 units, checked to 2 decimal places.
            Assert.Equal(8f, (Rig - start).magnitude, 2);

            // A very large move drives the rig to its clamp, which is exactly the _maxPos corner
            // at height 0.
            PlayerHarness.Continue(new[] { "key CameraInputs.Movement 0,-50" });
            var max = Bound("_maxPos");
            Assert.Equal(new Vector3(max.x, 0f, max.y), Rig);

            PlayerHarness.Continue(PlayerHarness.TypeInConsole("enlarge 2x2"));
            Assert.True(Bound("_maxPos").x > max.x);
            PlayerHarness.Continue(new[] { "key CameraInputs.Movement 0,-50" });
            Assert.Equal(new Vector3(Bound("_maxPos").x, 0f, Bound("_maxPos").y), Rig);
        }

        [Fact]
        public void CameraStopsWhileTheConsoleOrAPanelIsOpen()
        {
            PlayerHarness.Play(NewRun);
            // In each pair, the first key opens and the second closes: Quote toggles the console,
            // and Pause opens the panel that Escape closes.
            foreach (var (open, close) in new[] { ("key UIControls.Quote", "key UIControls.Quote"), ("key MainInputs.Pause", "key MainInputs.Escape") })
            {
                var start = Rig;
                PlayerHarness.Continue(new[] { open, "key CameraMouse.MovementMouse 10,0", "key CameraInputs.DpadMove 1,0" });
                Assert.Equal(start, Rig);
                PlayerHarness.Continue(new[] { close, "key CameraMouse.MovementMouse 10,0" });
                // Once closed, the same mouse move shifts the rig.
                Assert.NotEqual(start, Rig);
            }
        }

        [Fact]
        public void PovLooksFromAWalkerWhileTheKeyIsHeldOrAfterAMinuteIdle()
        {
            // KeyboardAnyKey is appended so the run starts in keyboard mode.
            PlayerHarness.Play(NewRun.Append("key GamepadInputs.KeyboardAnyKey").ToArray());
            var pov = Kit.Get<UnityEngine.Camera>(Camera, "povCamera");
            // With nobody in the streets the view stays on the board.
            var output = PlayerHarness.Continue(new[] { "key CameraInputs.PovKey" });
            Assert.False(pov.gameObject.activeSelf);
            Assert.DoesNotContain("exception:", output);

            PlayerHarness.Continue(PlayerHarness.TypeInConsole("human 3"));
            PlayerHarness.Continue(new[] { "key CameraInputs.PovKey" });
            // A single press parents the POV camera under a walker but leaves it off, since the
            // key is no longer held.
            Assert.NotNull(pov.transform.parent.GetComponentInParent<EnvironmentObject>());
            Assert.False(pov.gameObject.activeSelf);

            // After a key press and 61 s with no input, the POV camera turns on and its position
            // is printed.
            output = PlayerHarness.Continue(new[] { "key GamepadInputs.KeyboardAnyKey", "wait 61", "screen" });
            Assert.True(pov.gameObject.activeSelf);
            Assert.Contains("/CamPos/PovCamera: position ", output);
            PlayerHarness.Continue(new[] { "key GamepadInputs.MouseAnyKey" });
            Assert.False(pov.gameObject.activeSelf);
        }

        [Fact]
        public void MouseOrKeyboardSwitchesBackFromTheGamepad()
        {
            PlayerHarness.Play(NewRun);
            // Single fails unless exactly one CursorManager exists. Its private software cursor is
            // read.
            var cursor = Kit.Get<RectTransform>(Object.FindObjectsOfType<CursorManager>().Single(), "softwareCursor");
            PlayerHarness.Continue(new[] { "key GamepadInputs.GamepadAnyKey", "key UIControls.PlayerUINavigationKey" });
            var next = EventSystem.current.currentSelectedGameObject;
            Assert.Equal("NextDayButton", next.name);
            Assert.Equal(next.transform.position, cursor.position);
            // The active coordinate starts at half the map size, by integer division.
            Assert.Equal(MapManager.Instance.GridMap.GetMapSize() / 2, MapManager.Instance.GetActiveCoordinate());

            // Points at tile 2 2 and sends mouse input, which leaves gamepad mode.
            var output = PlayerHarness.Continue(new[] { "point 2 2", "key GamepadInputs.MouseAnyKey", "screen" });
            Assert.False(InputManager.GamepadModeActive);
            Assert.DoesNotContain("glyph", output);
            Assert.False(PlayerUINavigationPanel.Instance.panel.activeSelf);
            Assert.Equal((Vector3)StandIn.Engine.MousePosition, cursor.position);
            Assert.Equal(new Vector2Int(2, 2), MapManager.Instance.GetActiveCoordinate());
        }
    }
}

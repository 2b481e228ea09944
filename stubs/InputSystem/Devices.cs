// Stand-in for the Unity Input System devices and controls: Mouse.current (position, leftButton), read from StandIn.Engine.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        protected InputControl(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        protected InputControl(string name) : base(name)
        {
        }

        public abstract TValue ReadValue();
    }

    public abstract class InputDevice : InputControl
    {
        protected InputDevice(string name) : base(name)
        {
        }
    }

    public class Pointer : InputDevice
    {
        protected Pointer(string name) : base(name)
        {
        }

        public Vector2Control position { get; } = new Vector2Control("position", () => StandIn.Engine.MousePosition);
    }

    public class Mouse : Pointer
    {
        private Mouse() : base("Mouse")
        {
        }

        /// <summary>
        /// Always the same non-null instance in this stub, whereas in Unity Mouse.current is null
        /// when no mouse is present.
        /// </summary>
        public static Mouse current { get; } = new Mouse();

        public ButtonControl leftButton { get; } = new ButtonControl("leftButton",
            () => StandIn.Engine.MouseLeftPressedFrame, () => StandIn.Engine.MouseLeftReleasedFrame);
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control : InputControl<Vector2>
    {
        private readonly System.Func<Vector2> _read;

        public Vector2Control(string name, System.Func<Vector2> read) : base(name)
        {
            _read = read;
        }

        public override Vector2 ReadValue()
        {
            return _read();
        }
    }

    // A button read from the frames on which it was last pressed and released.
    public class ButtonControl : InputControl<float>
    {
        private readonly System.Func<int> _pressedFrame;
        private readonly System.Func<int> _releasedFrame;

        public ButtonControl(string name, System.Func<int> pressedFrame, System.Func<int> releasedFrame) : base(name)
        {
            _pressedFrame = pressedFrame;
            _releasedFrame = releasedFrame;
        }

        public bool isPressed => _pressedFrame() >= 0 && _pressedFrame() > _releasedFrame();

        public bool wasPressedThisFrame => _pressedFrame() == Time.frameCount;

        public bool wasReleasedThisFrame => _releasedFrame() == Time.frameCount;

        public override float ReadValue()
        {
            return isPressed ? 1f : 0f;
        }
    }
}

// Stand-in for the Unity Input System actions: InputAction, InputActionMap, CallbackContext, InputSystem.ListEnabledActions.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly object _value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                this.action = action;
                this.phase = phase;
                _value = value;
            }

            public InputAction action { get; }

            public InputActionPhase phase { get; }

            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            // The raised value converted to TValue: Vector2 <-> float (magnitude / (x, 0)), numbers
            // between each other; no value (canceled) gives default.
            public TValue ReadValue<TValue>() where TValue : struct
            {
                switch (_value)
                {
                    case null:
                        return default;
                    case TValue same:
                        return same;
                    case Vector2 v when typeof(TValue) == typeof(float):
                        return (TValue)(object)MathF.Sqrt(v.x * v.x + v.y * v.y);
                    case IConvertible c when typeof(TValue) == typeof(Vector2):
                        return (TValue)(object)new Vector2(c.ToSingle(null), 0f);
                    case IConvertible c when typeof(IConvertible).IsAssignableFrom(typeof(TValue)):
                        return (TValue)Convert.ChangeType(c, typeof(TValue));
                    default:
                        return default;
                }
            }
        }

        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }

        public InputActionMap actionMap { get; internal set; }

        public bool enabled { get; private set; }

        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled)
                return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            InputSystem.EnabledActions.Add(this);
        }

        // Disabling an action in progress (a held key) cancels it.
        public void Disable()
        {
            if (!enabled)
                return;
            enabled = false;
            InputSystem.EnabledActions.Remove(this);
            if (phase is InputActionPhase.Started or InputActionPhase.Performed)
                Fire(canceled, InputActionPhase.Canceled, null);
            phase = InputActionPhase.Disabled;
        }

        // Driver for the player's `key MAP.ACTION [VALUE]`: raises started, performed, then canceled.
        // value is a Vector2, a float or null (a button: 1f). If a callback disables the action,
        // the rest is skipped but canceled still fires, as a disable cancels an action in progress.
        // Returns false when the action is not enabled.
        public bool StandInRaise(object value)
        {
            if (!StandInPress(value))
                return false;
            StandInRelease();
            return true;
        }

        // A held key: started and performed now; StandInRelease cancels it unless a disable has
        // already done so.
        public bool StandInPress(object value)
        {
            if (!enabled)
                return false;
            object raised = value ?? 1f;
            Fire(started, InputActionPhase.Started, raised);
            if (enabled)
                Fire(performed, InputActionPhase.Performed, raised);
            return true;
        }

        public void StandInRelease()
        {
            if (!enabled || phase is not (InputActionPhase.Started or InputActionPhase.Performed))
                return;
            Fire(canceled, InputActionPhase.Canceled, null);
            phase = InputActionPhase.Waiting;
        }

        // Each listener on its own: an exception is logged (as the Input System does) and the rest still run.
        private void Fire(Action<CallbackContext> callbacks, InputActionPhase newPhase, object value)
        {
            phase = newPhase;
            if (callbacks == null)
                return;
            var context = new CallbackContext(this, newPhase, value);
            foreach (Action<CallbackContext> callback in callbacks.GetInvocationList())
            {
                try
                {
                    callback(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public override string ToString()
        {
            return actionMap != null ? actionMap.name + "/" + name : name;
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }

        public IReadOnlyList<InputAction> actions => _actions;

        public bool enabled => _actions.Exists(a => a.enabled);

        public InputAction AddAction(string name)
        {
            if (FindAction(name) != null)
                throw new InvalidOperationException($"Cannot add action '{name}' twice to map '{this.name}'");
            var action = new InputAction(name) { actionMap = this };
            _actions.Add(action);
            return action;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = _actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (found == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            return found;
        }

        public void Enable()
        {
            foreach (InputAction action in _actions)
                action.Enable();
        }

        public void Disable()
        {
            foreach (InputAction action in _actions)
                action.Disable();
        }
    }

    public static class InputSystem
    {
        // In the order they were enabled.
        internal static readonly List<InputAction> EnabledActions = new List<InputAction>();

        public static List<InputAction> ListEnabledActions()
        {
            return new List<InputAction>(EnabledActions);
        }

        // For tests: disables every action (a fresh start).
        public static void StandInReset()
        {
            foreach (InputAction action in ListEnabledActions())
                action.Disable();
        }
    }
}

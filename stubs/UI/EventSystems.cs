// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, event data, handler interfaces and ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        // Enabled event systems, the first one is `current` (as in Unity).
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        private GameObject _currentSelected;
        private bool _selecting;

        public static EventSystem current => _systems.Count > 0 ? _systems[0] : null;

        public GameObject currentSelectedGameObject => _currentSelected;

        protected override void OnEnable()
        {
            base.OnEnable();
            _systems.Add(this);
        }

        protected override void OnDisable()
        {
            _systems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        // Sends OnDeselect to the old selection and OnSelect to the new one.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested call made while a selection is in progress is dropped silently, whereas
            // Unity also logs an error for it.
            if (_selecting)
                return;
            if (selected == _currentSelected)
                return;
            _selecting = true;
            try
            {
                ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.deselectHandler);
                _currentSelected = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                _selecting = false;
            }
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is not stored, unlike Unity, which keeps it. This class also
        /// has no used flag or Use().
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>
        /// Only position and button exist here, whereas Unity's PointerEventData also carries
        /// press, drag and raycast data.
        /// </summary>
        public Vector2 position { get; set; }

        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } =
            (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));

        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } =
            (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } =
            (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));

        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } =
            (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));

        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);

        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (data is T typed)
                return typed;
            throw new System.ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");
        }

        // Calls the handler on every component of target implementing T (only active and enabled ones).
        // Returns true when at least one component handled it. A handler's exception is logged (as
        // Unity does) and the other handlers still run.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            var handlers = new List<T>();
            foreach (Component component in target.GetComponents<Component>())
            {
                if (component is T handler && ShouldSend(component))
                    handlers.Add(handler);
            }
            foreach (T handler in handlers)
            {
                // A component that an earlier handler disabled during this loop is skipped,
                // whereas Unity's Execute calls every handler it collected.
                if (handler is Component c && !ShouldSend(c))
                    continue;
                try
                {
                    functor(handler, eventData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        // Walks up from root and returns the first object with an active handler of type T.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            Transform t = root != null ? root.transform : null;
            while (t != null)
            {
                if (CanHandleEvent<T>(t.gameObject))
                    return t.gameObject;
                t = t.parent;
            }
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            foreach (Component component in go.GetComponents<Component>())
            {
                if (component is T && ShouldSend(component))
                    return true;
            }
            return false;
        }

        private static bool ShouldSend(Component component)
        {
            if (component == null)
                return false;
            return component is not Behaviour behaviour || behaviour.isActiveAndEnabled;
        }
    }
}

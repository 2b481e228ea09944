// Stand-in for UnityEngine.UI selectables: Selectable, Navigation, Button, Toggle, Slider, Scrollbar.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        /// <summary>
        /// Only None and Automatic exist here, whereas Unity's enum also has Horizontal, Vertical
        /// and Explicit.
        /// </summary>
        public enum Mode
        {
            None = 0,
            Automatic = 3
        }

        [SerializeField] private Mode _mode;

        public Mode mode
        {
            get => _mode;
            set => _mode = value;
        }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
        IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private Navigation _navigation = Navigation.defaultNavigation;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public Navigation navigation
        {
            get => _navigation;
            set => _navigation = value;
        }

        /// <summary>
        /// Only the selectable's own flag is read, whereas Unity also returns false when a parent
        /// CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return _interactable;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null)
                return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // A left press selects the object when it can be navigated to (as Unity does).
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        /// <summary>
        /// This and the other empty handlers do nothing in this stub, whereas Unity uses them to
        /// switch the selection state and run its colour or sprite transition.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => _onClick;
            set => _onClick = value;
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;
            _onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool _isOn;
        [SerializeField] private ToggleEvent _onValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get => _onValueChanged;
            set => _onValueChanged = value;
        }

        public bool isOn
        {
            get => _isOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        /// <summary>
        /// No ToggleGroup is consulted here, whereas in Unity, turning a grouped toggle on turns
        /// the others in its group off.
        /// </summary>
        private void Set(bool value, bool sendCallback)
        {
            if (_isOn == value)
                return;
            _isOn = value;
            if (sendCallback)
                _onValueChanged.Invoke(value);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private bool _wholeNumbers;
        [SerializeField] private float _value;
        [SerializeField] private SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => _onValueChanged;
            set => _onValueChanged = value;
        }

        public float minValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                Set(_value, true);
            }
        }

        public float maxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                Set(_value, true);
            }
        }

        public bool wholeNumbers
        {
            get => _wholeNumbers;
            set
            {
                _wholeNumbers = value;
                Set(_value, true);
            }
        }

        public virtual float value
        {
            get => _wholeNumbers ? MathF.Round(_value) : _value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, _minValue, _maxValue);
            if (_wholeNumbers)
                newValue = MathF.Round(newValue);
            if (_value == newValue)
                return;
            _value = newValue;
            if (sendCallback)
                _onValueChanged.Invoke(newValue);
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float _value;

        public float value
        {
            get => _value;
            // Only the clamped value is stored, and there is no onValueChanged event, whereas
            // Unity's Scrollbar raises one when its value changes.
            set => _value = Mathf.Clamp01(value);
        }
    }
}

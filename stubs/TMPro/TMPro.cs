// Stand-in for TextMesh Pro: TMP_Text, TMP_InputField, TMP_Dropdown and the TMP_InputValidator base (state only, nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    // Not abstract (unlike TMP's) so that the player can add it to an object directly.
    public class TMP_Text : Graphic
    {
        [SerializeField] private string _text = string.Empty;

        public virtual string text
        {
            get => _text;
            set => _text = value;
        }
    }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string _text = string.Empty;
        [SerializeField] private int _characterLimit;
        [SerializeField] private TMP_InputValidator _inputValidator;
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent _onEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged
        {
            get => _onValueChanged;
            set => _onValueChanged = value;
        }

        public SubmitEvent onEndEdit
        {
            get => _onEndEdit;
            set => _onEndEdit = value;
        }

        public int characterLimit
        {
            get => _characterLimit;
            set => _characterLimit = Math.Max(0, value);
        }

        public TMP_InputValidator inputValidator
        {
            get => _inputValidator;
            set => _inputValidator = value;
        }

        public bool isFocused { get; private set; }

        public int caretPosition { get; set; }

        public string text
        {
            get => _text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        private void SetText(string value, bool sendCallback)
        {
            value ??= string.Empty;
            if (_text == value)
                return;
            _text = value;
            caretPosition = Math.Min(caretPosition, _text.Length);
            if (sendCallback)
                _onValueChanged.Invoke(_text);
        }

        public void ActivateInputField()
        {
            // Focus is set at once, whereas TMP only flags the field and takes focus on a later
            // update.
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            isFocused = false;
        }

        public void MoveTextEnd(bool shift)
        {
            // The shift argument is ignored and no selection is kept, whereas TMP extends the
            // selection when shift is true.
            caretPosition = _text.Length;
        }

        // Driver for the player's `type NAME TEXT`: the field is focused, TEXT replaces its content
        // one typed character at a time (through the validator when there is one, else within
        // characterLimit), onValueChanged fires once for the new text, then onEndEdit.
        // Returns false when the field cannot be typed into (inactive or not interactable).
        public bool StandInType(string input)
        {
            if (!IsActive() || !IsInteractable())
                return false;
            ActivateInputField();
            string typed = string.Empty;
            int pos = 0;
            foreach (char ch in input ?? string.Empty)
            {
                if (_characterLimit > 0 && typed.Length >= _characterLimit)
                    break;
                if (_inputValidator != null)
                {
                    // The returned char is not used, so the validator must insert into typed and
                    // advance pos itself, as TMP's custom validators do.
                    _inputValidator.Validate(ref typed, ref pos, ch);
                }
                else
                {
                    typed = typed.Insert(pos, ch.ToString());
                    pos++;
                }
            }
            text = typed;
            caretPosition = Math.Min(pos, _text.Length);
            DeactivateInputField();
            _onEndEdit.Invoke(_text);
            return true;
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string _text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                _text = text;
            }

            public string text
            {
                get => _text;
                set => _text = value;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        [SerializeField] private int _value;
        [SerializeField] private TMP_Text _captionText;
        [SerializeField] private DropdownEvent _onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => _options;
            set
            {
                _options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => _onValueChanged;
            set => _onValueChanged = value;
        }

        public TMP_Text captionText
        {
            get => _captionText;
            set => _captionText = value;
        }

        public int value
        {
            get => _value;
            set => SetValue(value, true);
        }

        public void SetValueWithoutNotify(int input)
        {
            SetValue(input, false);
        }

        // Clamped to the options; no event when nothing changes or there are no options.
        private void SetValue(int input, bool sendCallback)
        {
            if (_options.Count == 0)
                return;
            int newValue = Mathf.Clamp(input, 0, _options.Count - 1);
            if (newValue == _value)
                return;
            _value = newValue;
            RefreshShownValue();
            if (sendCallback)
                _onValueChanged.Invoke(_value);
        }

        public void AddOptions(List<string> optionList)
        {
            foreach (string option in optionList)
                _options.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            // Only the caption text is updated, whereas TMP also refreshes the caption image.
            if (_captionText != null)
                _captionText.text = _value >= 0 && _value < _options.Count ? _options[_value].text : string.Empty;
        }
    }
}

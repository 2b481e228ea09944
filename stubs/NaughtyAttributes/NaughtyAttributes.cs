// Stand-in for NaughtyAttributes: editor-only inspector attributes; they keep their arguments and do nothing.
using System;

namespace NaughtyAttributes
{
    public enum EInfoBoxType { Normal, Warning, Error }

    public class AllowNestingAttribute : Attribute { }

    public class ExpandableAttribute : Attribute { }

    public class ResizableTextAreaAttribute : Attribute { }

    public class BoxGroupAttribute : Attribute
    {
        public readonly string Name;
        public BoxGroupAttribute(string name = "") { Name = name; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class InfoBoxAttribute : Attribute
    {
        public readonly string Text;
        public readonly EInfoBoxType Type;
        public InfoBoxAttribute(string text, EInfoBoxType type = EInfoBoxType.Normal) { Text = text; Type = type; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class OnValueChangedAttribute : Attribute
    {
        public readonly string CallbackName;
        public OnValueChangedAttribute(string callbackName) { CallbackName = callbackName; }
    }

    public class ShowAssetPreviewAttribute : Attribute
    {
        public readonly int Width;
        public readonly int Height;
        public ShowAssetPreviewAttribute(int width = 64, int height = 64) { Width = width; Height = height; }
    }

    // A condition (field, property or method name), or an enum field name and the value to compare with.
    public class ShowIfAttribute : Attribute
    {
        public readonly string Condition;
        public readonly object EnumValue;
        public ShowIfAttribute(string condition) { Condition = condition; }
        /// <summary>
        /// This stub takes any object as the enum value, while NaughtyAttributes' own constructor
        /// takes an Enum, so a value that is not an enum compiles here but not against the library.
        /// </summary>
        public ShowIfAttribute(string enumName, object enumValue) { Condition = enumName; EnumValue = enumValue; }
    }

    public class HideIfAttribute : Attribute
    {
        public readonly string Condition;
        public readonly object EnumValue;
        public HideIfAttribute(string condition) { Condition = condition; }
        public HideIfAttribute(string enumName, object enumValue) { Condition = enumName; EnumValue = enumValue; }
    }
}

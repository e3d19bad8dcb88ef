// Stand-in for the helper library: the attributes that describe parameter groups.
using System;

namespace RALNOFEN.Parameters
{
    public enum ChoiceRenderingModifier
    {
        Normal = 0,
        Title
    }

    // Title of a group when it is one of the choices of a selection or list.
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PropertyChoiceTitleAttribute : Attribute
    {
        public string Title { get; }

        public PropertyChoiceTitleAttribute(string title, string serializationName,
            ChoiceRenderingModifier renderingModifier = ChoiceRenderingModifier.Normal)
        {
            Title = title;
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PropertyGroupTitleAttribute : Attribute
    {
        public string Title { get; }

        public PropertyGroupTitleAttribute(string title, string serializationName)
        {
            Title = title;
        }
    }

    // Binds a property to the class-level display attribute with the same field name.
    [AttributeUsage(AttributeTargets.Property)]
    public class DisplayInputFieldAttribute : Attribute
    {
        public string FieldName { get; }

        public DisplayInputFieldAttribute(string fieldName)
        {
            FieldName = fieldName;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public abstract class FieldDisplayAttribute : Attribute
    {
        public string FieldName { get; }
        public string DisplayTitle { get; }
        public object Default { get; }
        public string Postfix { get; }

        protected FieldDisplayAttribute(string fieldName, string displayTitle, object initial, string postfix = "")
        {
            FieldName = fieldName;
            DisplayTitle = displayTitle;
            Default = initial;
            Postfix = postfix;
        }
    }

    public class DoubleFieldDisplayAttribute : FieldDisplayAttribute
    {
        public double Min { get; }
        public double Max { get; }

        public DoubleFieldDisplayAttribute(string fieldName, string displayTitle, double initial,
            double min, double max, string postfix)
            : base(fieldName, displayTitle, initial, postfix)
        {
            Min = min;
            Max = max;
        }
    }

    public class IntFieldDisplayAttribute : DoubleFieldDisplayAttribute
    {
        public IntFieldDisplayAttribute(string fieldName, string displayTitle, int initial,
            int min, int max, string postfix = "")
            : base(fieldName, displayTitle, initial, min, max, postfix)
        {
        }
    }

    public class StringFieldDisplayAttribute : FieldDisplayAttribute
    {
        public string Initial => (string)Default;

        public StringFieldDisplayAttribute(string fieldName, string displayTitle, string initial)
            : base(fieldName, displayTitle, initial)
        {
        }
    }

    public class MultiLineStringFieldDisplayAttribute : StringFieldDisplayAttribute
    {
        public MultiLineStringFieldDisplayAttribute(string fieldName, string displayTitle, string initial)
            : base(fieldName, displayTitle, initial)
        {
        }
    }

    public class BoolDisplayAttribute : FieldDisplayAttribute
    {
        public BoolDisplayAttribute(string fieldName, string displayTitle, bool initial)
            : base(fieldName, displayTitle, initial)
        {
        }
    }

    // An enum stored as its integer; the choices come from a public static List<ValueNamePair> method of the class.
    public class EnumDropdownDisplayAttribute : FieldDisplayAttribute
    {
        public string ChoiceListMethodName { get; }

        public EnumDropdownDisplayAttribute(string fieldName, string displayTitle, int initialValue,
            string choiceListMethodName)
            : base(fieldName, displayTitle, initialValue)
        {
            ChoiceListMethodName = choiceListMethodName;
        }
    }

    // The group types offered for a property; a new group gets the first one.
    [AttributeUsage(AttributeTargets.Property)]
    public class AppendSelectionAttribute : Attribute
    {
        public Type[] Types { get; }

        public AppendSelectionAttribute(params Type[] types)
        {
            Types = types;
        }
    }

    // The group types that can be added to a list.
    [AttributeUsage(AttributeTargets.Property)]
    public class AppendAdditionAttribute : Attribute
    {
        public Type[] Types { get; }

        public AppendAdditionAttribute(params Type[] types)
        {
            Types = types;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyGroupListAttribute : Attribute
    {
        public string FieldName { get; }

        public PropertyGroupListAttribute(string fieldName, bool ordered)
        {
            FieldName = fieldName;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OverrideDefaultOrderingAttribute : Attribute
    {
        public int Order { get; }

        public OverrideDefaultOrderingAttribute(int order)
        {
            Order = order;
        }
    }

    public class ValueNamePair
    {
        public int Value { get; }
        public string Name { get; }

        public ValueNamePair(int value, string name)
        {
            Value = value;
            Name = name;
        }
    }
}

// Stand-in for the helper library: the attributes that describe parameter groups.
using System;

namespace RALNOFEN.Parameters
{
    public enum ChoiceRenderingModifier
    {
        Normal = 0,
        Title
    }

    /// <summary>
    /// Title of a group when it is one of the choices of a selection or list.
    /// </summary>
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

    /// <summary>
    /// Binds a property to the class-level display attribute with the same field name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DisplayInputFieldAttribute : Attribute
    {
        public string FieldName { get; }

        public DisplayInputFieldAttribute(string fieldName)
        {
            FieldName = fieldName;
        }
    }

    /// <summary>
    /// Class-level description of one bound value: title and default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public abstract class FieldDisplayAttribute : Attribute
    {
        public string FieldName { get; }
        public string DisplayTitle { get; }
        public abstract object Default { get; }
        public virtual string Postfix => "";

        protected FieldDisplayAttribute(string fieldName, string displayTitle)
        {
            FieldName = fieldName;
            DisplayTitle = displayTitle;
        }
    }

    public class DoubleFieldDisplayAttribute : FieldDisplayAttribute
    {
        public double Initial { get; }
        public double Min { get; }
        public double Max { get; }
        public override object Default => Initial;
        public override string Postfix { get; }

        public DoubleFieldDisplayAttribute(string fieldName, string displayTitle, double initial,
            double min, double max, string postfix)
            : base(fieldName, displayTitle)
        {
            Initial = initial;
            Min = min;
            Max = max;
            Postfix = postfix;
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
        public string Initial { get; }
        public override object Default => Initial;

        public StringFieldDisplayAttribute(string fieldName, string displayTitle, string initial)
            : base(fieldName, displayTitle)
        {
            Initial = initial;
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
        public bool Initial { get; }
        public override object Default => Initial;

        public BoolDisplayAttribute(string fieldName, string displayTitle, bool initial)
            : base(fieldName, displayTitle)
        {
            Initial = initial;
        }
    }

    /// <summary>
    /// Enum value stored as its integer; the choices come from a public static
    /// List&lt;ValueNamePair&gt; method of the decorated class or one of its bases.
    /// </summary>
    public class EnumDropdownDisplayAttribute : FieldDisplayAttribute
    {
        public int InitialValue { get; }
        public string ChoiceListMethodName { get; }
        public override object Default => InitialValue;

        public EnumDropdownDisplayAttribute(string fieldName, string displayTitle, int initialValue,
            string choiceListMethodName)
            : base(fieldName, displayTitle)
        {
            InitialValue = initialValue;
            ChoiceListMethodName = choiceListMethodName;
        }
    }

    /// <summary>
    /// The group types offered for a property; a new group gets the first one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AppendSelectionAttribute : Attribute
    {
        public Type[] Types { get; }

        public AppendSelectionAttribute(params Type[] types)
        {
            Types = types;
        }
    }

    /// <summary>
    /// The group types that can be added to a [PropertyGroupList] list.
    /// </summary>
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

    /// <summary>
    /// Moves a property in the display order; others have order 0.
    /// </summary>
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

// Stand-in for the helper library: building, saving, copying and describing parameter groups.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using LightJson;

namespace RALNOFEN.Parameters
{
    // One editable value of a group; text that does not parse is ignored.
    public class PropertyField
    {
        private readonly IPropertyGroup group;
        private readonly PropertyGroups.GroupMember member;

        public string Title { get; }

        public string Text
        {
            get => PropertyGroups.Format(group, member);
            set => PropertyGroups.Parse(group, member, value);
        }

        // The named choices of an enum field; null for other fields.
        public List<ValueNamePair> Choices =>
            member.Display is EnumDropdownDisplayAttribute dropdown ? PropertyGroups.GetChoices(group, dropdown) : null;

        internal PropertyField(IPropertyGroup group, PropertyGroups.GroupMember member, string title)
        {
            this.group = group;
            this.member = member;
            Title = title;
        }
    }

    // A selection ([AppendSelection]) or a list ([PropertyGroupList]) of a group.
    public class PropertyChoice
    {
        private readonly IPropertyGroup group;
        private readonly PropertyGroups.GroupMember member;

        public string Title { get; }

        public bool IsList => member.Choices == null;

        // The types the selection offers or the list adds.
        public Type[] Types => member.Choices ?? member.Additions ?? new Type[0];

        public object Value => member.Property.GetValue(group);

        internal PropertyChoice(IPropertyGroup group, PropertyGroups.GroupMember member, string title)
        {
            this.group = group;
            this.member = member;
            Title = title;
        }

        // A new group of the type, with its defaults, in the selection's place or at the list's end.
        public void Choose(Type type)
        {
            IPropertyGroup child = (IPropertyGroup)Activator.CreateInstance(type);
            child.SetParent(group);
            if (IsList)
            {
                ((IList)Value).Add(child);
            }
            else
            {
                member.Property.SetValue(group, child);
            }
        }
    }

    // A group's persistent state is its bound values ([DisplayInputField]), selections ([AppendSelection]) and lists ([PropertyGroupList]).
    public static class PropertyGroups
    {
        internal class GroupMember
        {
            public PropertyInfo Property;
            public FieldDisplayAttribute Display;
            public Type[] Choices;
            public Type[] Additions;
            public string ListName;

            public string Key => Display?.FieldName ?? ListName ?? Property.Name;
        }

        private static readonly ConcurrentDictionary<Type, List<GroupMember>> members =
            new ConcurrentDictionary<Type, List<GroupMember>>();
        private static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();

        #region Serialization

        public static JsonObject Serialize(IPropertyGroup group)
        {
            JsonObject json = new JsonObject();
            json["Type"] = group.GetType().FullName;
            foreach (GroupMember member in GetMembers(group.GetType()))
            {
                object value = member.Property.GetValue(group);
                if (member.Display == null && member.Choices == null)
                {
                    JsonArray items = new JsonArray();
                    foreach (IPropertyGroup item in (IEnumerable)value)
                    {
                        items.Add(Serialize(item));
                    }
                    json[member.Key] = items;
                }
                else
                {
                    json[member.Key] = value is IPropertyGroup child ? Serialize(child) : ToJson(value);
                }
            }
            return json;
        }

        // Missing keys keep their defaults.
        public static IPropertyGroup Deserialize(JsonValue json)
        {
            IPropertyGroup group = (IPropertyGroup)Activator.CreateInstance(FindType(json["Type"].AsString));
            foreach (GroupMember member in GetMembers(group.GetType()).Where(x => json.AsJsonObject.ContainsKey(x.Key)))
            {
                JsonValue value = json[member.Key];
                if (member.Display != null)
                {
                    if (!value.IsNull)
                    {
                        member.Property.SetValue(group, member.Property.PropertyType == typeof(string) ? value.AsString :
                            member.Property.PropertyType == typeof(bool) ? value.AsBoolean :
                            ToPropertyType(value.AsNumber, member.Property.PropertyType));
                    }
                }
                else if (member.Choices != null)
                {
                    SetChild(group, member.Property, value.IsNull ? null : Deserialize(value));
                }
                else
                {
                    IList list = (IList)Activator.CreateInstance(member.Property.PropertyType);
                    foreach (JsonValue item in value.AsJsonArray)
                    {
                        IPropertyGroup child = Deserialize(item);
                        child.SetParent(group);
                        list.Add(child);
                    }
                    member.Property.SetValue(group, list);
                }
            }
            return group;
        }

        public static T Deserialize<T>(JsonValue json) where T : class, IPropertyGroup => (T)Deserialize(json);

        public static T Clone<T>(T group) where T : class, IPropertyGroup => (T)Deserialize(Serialize(group));

        internal static JsonValue ToJson(object value) => value switch
        {
            null => JsonValue.Null,
            JsonValue json => json,
            string text => text,
            bool flag => flag,
            IConvertible => Convert.ToDouble(value, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };

        // A type by its FullName, from any loaded assembly.
        internal static Type FindType(string fullName) => types.GetOrAdd(fullName, name =>
            AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(name)).FirstOrDefault(found => found != null) ??
            throw new TypeLoadException("Unknown type: " + name));

        #endregion Serialization
        #region Display

        public static string Describe(IPropertyGroup group)
        {
            StringBuilder builder = new StringBuilder();
            Describe(group, "", builder);
            return builder.ToString();
        }

        private static void Describe(IPropertyGroup group, string indent, StringBuilder builder)
        {
            foreach (GroupMember member in GetMembers(group.GetType()))
            {
                object value = member.Property.GetValue(group);
                if (member.Display != null)
                {
                    string postfix = string.IsNullOrEmpty(member.Display.Postfix) ? "" : " " + member.Display.Postfix;
                    builder.Append(indent).Append(member.Display.DisplayTitle).Append(": ")
                        .Append(Format(group, member)).AppendLine(postfix);
                }
                else if (member.Choices != null)
                {
                    builder.Append(indent).Append(member.Property.Name).Append(": ")
                        .AppendLine(value == null ? "None" : GetTitle(value.GetType()));
                    if (value != null)
                    {
                        Describe((IPropertyGroup)value, indent + "    ", builder);
                    }
                }
                else
                {
                    builder.Append(indent).Append(member.ListName).AppendLine(":");
                    foreach (IPropertyGroup item in (IEnumerable)value)
                    {
                        builder.Append(indent).Append("    ").AppendLine(GetTitle(item.GetType()));
                        Describe(item, indent + "        ", builder);
                    }
                }
            }
        }

        // Nested titles are prefixed with their path ("Algorithm > Reversals To End").
        public static List<PropertyField> GetFields(IPropertyGroup group) =>
            Walk(group, "").SelectMany(node => GetMembers(node.group.GetType()).Where(x => x.Display != null)
                .Select(member => new PropertyField(node.group, member, Join(node.path, member.Display.DisplayTitle)))).ToList();

        // The editor's rows: a group's values, then each selection or list followed by the rows of its groups.
        public static IEnumerable<object> GetRows(IPropertyGroup group, string path = "")
        {
            foreach (GroupMember member in GetMembers(group.GetType()))
            {
                if (member.Display != null)
                {
                    yield return new PropertyField(group, member, Join(path, member.Display.DisplayTitle));
                    continue;
                }
                yield return new PropertyChoice(group, member, Join(path, member.ListName ?? member.Property.Name));
                foreach ((string name, IPropertyGroup child) in GetChildren(group, member))
                {
                    foreach (object row in GetRows(child, Join(path, name)))
                    {
                        yield return row;
                    }
                }
            }
        }

        // Puts the values, selections and lists of source (a group of the same type) in target.
        public static void Assign(IPropertyGroup target, IPropertyGroup source)
        {
            foreach (GroupMember member in GetMembers(target.GetType()))
            {
                member.Property.SetValue(target, member.Property.GetValue(source));
            }
            foreach ((string _, IPropertyGroup child) in GetChildren(target))
            {
                child.SetParent(target);
            }
        }

        public static IEnumerable<KeyValuePair<string, double>> ControlledValues(IPropertyGroup root) =>
            Walk(root, "").Where(node => node.group is ControlledSimpleDoubleProperty).Select(node => new KeyValuePair<string, double>(
                node.path == "" ? GetTitle(node.group.GetType()) : node.path, ((ControlledSimpleDoubleProperty)node.group).GetValue()));

        public static void InitiatePhase(IPropertyGroup root, GenerationPhase phase)
        {
            foreach ((string _, IPropertyGroup group) in Walk(root, ""))
            {
                (group as RandomizingDoubleProperty)?.InitiatePhase(phase);
            }
        }

        internal static string Format(IPropertyGroup group, GroupMember member)
        {
            object value = member.Property.GetValue(group);
            if (member.Display is EnumDropdownDisplayAttribute dropdown)
            {
                int number = Convert.ToInt32(value);
                return GetChoices(group, dropdown).FirstOrDefault(x => x.Value == number)?.Name ?? number.ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static void Parse(IPropertyGroup group, GroupMember member, string text)
        {
            text = (text ?? "").Trim();
            object value = text;
            if (member.Display is EnumDropdownDisplayAttribute dropdown)
            {
                value = GetChoices(group, dropdown).FirstOrDefault(x => string.Equals(x.Name, text, StringComparison.OrdinalIgnoreCase) ||
                    x.Value.ToString(CultureInfo.InvariantCulture) == text)?.Value;
            }
            else if (member.Display is DoubleFieldDisplayAttribute number)
            {
                value = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed)
                    ? Math.Min(number.Max, Math.Max(number.Min, parsed)) : null;
            }
            else if (member.Display is BoolDisplayAttribute)
            {
                value = bool.TryParse(text, out bool flag) ? flag : null;
            }

            if (value != null)
            {
                member.Property.SetValue(group, ToPropertyType(value, member.Property.PropertyType));
            }
        }

        internal static List<ValueNamePair> GetChoices(IPropertyGroup group, EnumDropdownDisplayAttribute dropdown) =>
            (List<ValueNamePair>)group.GetType().GetMethod(dropdown.ChoiceListMethodName,
                BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).Invoke(null, null);

        public static string GetTitle(Type type) => type.GetCustomAttribute<PropertyChoiceTitleAttribute>(false)?.Title ??
            type.GetCustomAttribute<PropertyGroupTitleAttribute>(false)?.Title ?? type.Name;

        private static string Join(string path, string name) => path == "" ? name : path + " > " + name;

        #endregion Display
        #region Structure

        // Defaults, first selections, empty lists.
        internal static void Build(IPropertyGroup group)
        {
            foreach (GroupMember member in GetMembers(group.GetType()))
            {
                if (member.Display != null)
                {
                    member.Property.SetValue(group, ToPropertyType(member.Display.Default, member.Property.PropertyType));
                }
                else if (member.Choices != null)
                {
                    SetChild(group, member.Property, (IPropertyGroup)Activator.CreateInstance(member.Choices[0]));
                }
                else
                {
                    member.Property.SetValue(group, Activator.CreateInstance(member.Property.PropertyType));
                }
            }
        }

        internal static IEnumerable<(string name, IPropertyGroup group)> GetChildren(IPropertyGroup group) =>
            GetMembers(group.GetType()).Where(x => x.Display == null).SelectMany(member => GetChildren(group, member));

        // Selections are named by their property, list items by their title.
        private static IEnumerable<(string name, IPropertyGroup group)> GetChildren(IPropertyGroup group, GroupMember member)
        {
            object value = member.Property.GetValue(group);
            if (member.Choices == null)
            {
                foreach (IPropertyGroup item in (IEnumerable)value)
                {
                    yield return (GetTitle(item.GetType()), item);
                }
            }
            else if (value != null)
            {
                yield return (member.Property.Name, (IPropertyGroup)value);
            }
        }

        internal static IPropertyGroup GetRoot(IPropertyGroup group)
        {
            while (group.GetParent() != null)
            {
                group = group.GetParent();
            }
            return group;
        }

        // The group and every group below it, each with its path.
        internal static IEnumerable<(string path, IPropertyGroup group)> Walk(IPropertyGroup group, string path) =>
            GetChildren(group).SelectMany(child => Walk(child.group, Join(path, child.name))).Prepend((path, group));

        private static void SetChild(IPropertyGroup group, PropertyInfo property, IPropertyGroup child)
        {
            child?.SetParent(group);
            property.SetValue(group, child);
        }

        private static object ToPropertyType(object value, Type type) =>
            type.IsEnum ? Enum.ToObject(type, Convert.ToInt32(value)) :
            value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

        private static List<GroupMember> GetMembers(Type type) => members.GetOrAdd(type, FindMembers);

        // Bound values (a key with no display attribute on the class or its bases is not bound) first, then
        // selections and lists in [OverrideDefaultOrdering] order.
        private static List<GroupMember> FindMembers(Type type)
        {
            List<FieldDisplayAttribute> displays = new List<FieldDisplayAttribute>();
            for (Type current = type; current != null; current = current.BaseType)
            {
                displays.AddRange(current.GetCustomAttributes<FieldDisplayAttribute>(false));
            }

            List<(int order, GroupMember member)> found = new List<(int, GroupMember)>();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                string key = property.GetCustomAttribute<DisplayInputFieldAttribute>()?.FieldName;
                GroupMember member = new GroupMember
                {
                    Property = property,
                    Display = displays.FirstOrDefault(x => key != null && x.FieldName == key),
                    Choices = key == null ? property.GetCustomAttribute<AppendSelectionAttribute>()?.Types : null,
                    ListName = key == null ? property.GetCustomAttribute<PropertyGroupListAttribute>()?.FieldName : null,
                    Additions = property.GetCustomAttribute<AppendAdditionAttribute>()?.Types
                };
                if (member.Display != null || member.Choices != null || member.ListName != null)
                {
                    found.Add((member.Display != null ? int.MinValue :
                        property.GetCustomAttribute<OverrideDefaultOrderingAttribute>()?.Order ?? 0, member));
                }
            }
            return found.OrderBy(x => x.order).Select(x => x.member).ToList();
        }

        #endregion Structure
    }
}

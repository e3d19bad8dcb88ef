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
    /// <summary>
    /// One editable value of a group; setting Text parses it, and text that does not parse is ignored.
    /// </summary>
    public class PropertyField
    {
        private readonly IPropertyGroup group;
        private readonly PropertyGroups.GroupMember member;

        public string Title { get; }

        public string Text
        {
            get { return PropertyGroups.Format(group, member); }
            set { PropertyGroups.Parse(group, member, value); }
        }

        internal PropertyField(IPropertyGroup group, PropertyGroups.GroupMember member, string title)
        {
            this.group = group;
            this.member = member;
            Title = title;
        }
    }

    /// <summary>
    /// The persistent state of a group is its bound values ([DisplayInputField]), its selections
    /// ([AppendSelection]) and its lists ([PropertyGroupList]); everything here works on those.
    /// </summary>
    public static class PropertyGroups
    {
        internal class GroupMember
        {
            public PropertyInfo Property;
            public FieldDisplayAttribute Display;
            public Type[] Choices;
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
                if (member.Display != null)
                {
                    json[member.Key] = ToJson(value);
                }
                else if (member.Choices != null)
                {
                    json[member.Key] = value == null ? JsonValue.Null : Serialize((IPropertyGroup)value);
                }
                else
                {
                    JsonArray items = new JsonArray();
                    foreach (IPropertyGroup item in (IEnumerable)value)
                    {
                        items.Add(Serialize(item));
                    }
                    json[member.Key] = items;
                }
            }
            return json;
        }

        /// <summary>
        /// Builds the group named by "Type", then overwrites what the data holds; missing keys keep
        /// their defaults.
        /// </summary>
        public static IPropertyGroup Deserialize(JsonValue json)
        {
            JsonObject data = json.AsJsonObject;
            IPropertyGroup group = (IPropertyGroup)Activator.CreateInstance(FindType(data["Type"].AsString));
            foreach (GroupMember member in GetMembers(group.GetType()))
            {
                if (!data.ContainsKey(member.Key))
                {
                    continue;
                }

                JsonValue value = data[member.Key];
                if (member.Display != null)
                {
                    if (!value.IsNull)
                    {
                        member.Property.SetValue(group, FromJson(value, member.Property.PropertyType));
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

        public static T Deserialize<T>(JsonValue json) where T : class, IPropertyGroup
        {
            return (T)Deserialize(json);
        }

        public static T Clone<T>(T group) where T : class, IPropertyGroup
        {
            return (T)Deserialize(Serialize(group));
        }

        private static JsonValue ToJson(object value)
        {
            switch (value)
            {
                case null: return JsonValue.Null;
                case string text: return text;
                case bool flag: return flag;
                case Enum choice: return Convert.ToInt32(choice);
                default: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }

        private static object FromJson(JsonValue value, Type type)
        {
            if (type == typeof(string))
            {
                return value.AsString;
            }
            if (type == typeof(bool))
            {
                return value.AsBoolean;
            }
            return ToPropertyType(value.AsNumber, type);
        }

        private static Type FindType(string fullName)
        {
            if (!types.TryGetValue(fullName, out Type type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(assembly => assembly.GetType(fullName))
                    .FirstOrDefault(found => found != null);
                if (type == null)
                {
                    throw new TypeLoadException("Unknown parameter group type: " + fullName);
                }
                types[fullName] = type;
            }
            return type;
        }

        #endregion Serialization
        #region Display

        /// <summary>
        /// "Title: value unit" per bound value; selections and list items follow indented.
        /// </summary>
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

        /// <summary>
        /// Editor rows for every bound value of the group and of its nested groups; nested titles are
        /// prefixed with their path ("Algorithm > Reversals To End").
        /// </summary>
        public static List<PropertyField> GetFields(IPropertyGroup group)
        {
            List<PropertyField> fields = new List<PropertyField>();
            foreach (KeyValuePair<string, IPropertyGroup> node in Walk(group, ""))
            {
                foreach (GroupMember member in GetMembers(node.Value.GetType()).Where(x => x.Display != null))
                {
                    fields.Add(new PropertyField(node.Value, member, Join(node.Key, member.Display.DisplayTitle)));
                }
            }
            return fields;
        }

        /// <summary>
        /// Path and current (target) value of every controlled property in the tree.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, double>> ControlledValues(IPropertyGroup root)
        {
            foreach (KeyValuePair<string, IPropertyGroup> node in Walk(root, ""))
            {
                if (node.Value is ControlledSimpleDoubleProperty controlled)
                {
                    string title = node.Key == "" ? GetTitle(controlled.GetType()) : node.Key;
                    yield return new KeyValuePair<string, double>(title, controlled.GetValue());
                }
            }
        }

        /// <summary>
        /// Tells every randomizing value in the tree that a phase starts.
        /// </summary>
        public static void InitiatePhase(IPropertyGroup root, GenerationPhase phase)
        {
            foreach (KeyValuePair<string, IPropertyGroup> node in Walk(root, ""))
            {
                (node.Value as RandomizingDoubleProperty)?.InitiatePhase(phase);
            }
        }

        internal static string Format(IPropertyGroup group, GroupMember member)
        {
            object value = member.Property.GetValue(group);
            if (member.Display is EnumDropdownDisplayAttribute dropdown)
            {
                int number = Convert.ToInt32(value);
                ValueNamePair choice = GetChoices(group, dropdown).FirstOrDefault(x => x.Value == number);
                return choice != null ? choice.Name : number.ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static void Parse(IPropertyGroup group, GroupMember member, string text)
        {
            text = (text ?? "").Trim();
            object value;
            switch (member.Display)
            {
                case EnumDropdownDisplayAttribute dropdown:
                    ValueNamePair choice = GetChoices(group, dropdown).FirstOrDefault(x =>
                        string.Equals(x.Name, text, StringComparison.OrdinalIgnoreCase) ||
                        x.Value.ToString(CultureInfo.InvariantCulture) == text);
                    if (choice == null)
                    {
                        return;
                    }
                    value = choice.Value;
                    break;
                case DoubleFieldDisplayAttribute number:
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed))
                    {
                        return;
                    }
                    value = Math.Min(number.Max, Math.Max(number.Min, parsed));
                    break;
                case BoolDisplayAttribute _:
                    if (!bool.TryParse(text, out bool flag))
                    {
                        return;
                    }
                    value = flag;
                    break;
                default:
                    value = text;
                    break;
            }
            member.Property.SetValue(group, ToPropertyType(value, member.Property.PropertyType));
        }

        private static List<ValueNamePair> GetChoices(IPropertyGroup group, EnumDropdownDisplayAttribute dropdown)
        {
            MethodInfo method = group.GetType().GetMethod(dropdown.ChoiceListMethodName,
                BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return (List<ValueNamePair>)method.Invoke(null, null);
        }

        private static string GetTitle(Type type)
        {
            return type.GetCustomAttribute<PropertyChoiceTitleAttribute>(false)?.Title ??
                type.GetCustomAttribute<PropertyGroupTitleAttribute>(false)?.Title ??
                type.Name;
        }

        private static string Join(string path, string name)
        {
            return path == "" ? name : path + " > " + name;
        }

        #endregion Display
        #region Structure

        /// <summary>
        /// Called by the CommonPropertyGroup constructor: defaults, first selections, empty lists.
        /// </summary>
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

        /// <summary>
        /// The selected groups and list items directly below a group, each with its name: selections
        /// are named by their property, list items by their title.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, IPropertyGroup>> GetChildren(IPropertyGroup group)
        {
            foreach (GroupMember member in GetMembers(group.GetType()).Where(x => x.Display == null))
            {
                object value = member.Property.GetValue(group);
                if (member.Choices == null)
                {
                    foreach (IPropertyGroup item in (IEnumerable)value)
                    {
                        yield return new KeyValuePair<string, IPropertyGroup>(GetTitle(item.GetType()), item);
                    }
                }
                else if (value != null)
                {
                    yield return new KeyValuePair<string, IPropertyGroup>(member.Property.Name, (IPropertyGroup)value);
                }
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

        /// <summary>
        /// The group and every group below it, each with its path.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, IPropertyGroup>> Walk(IPropertyGroup group, string path)
        {
            yield return new KeyValuePair<string, IPropertyGroup>(path, group);
            foreach (KeyValuePair<string, IPropertyGroup> child in GetChildren(group))
            {
                foreach (KeyValuePair<string, IPropertyGroup> node in Walk(child.Value, Join(path, child.Key)))
                {
                    yield return node;
                }
            }
        }

        private static void SetChild(IPropertyGroup group, PropertyInfo property, IPropertyGroup child)
        {
            child?.SetParent(group);
            property.SetValue(group, child);
        }

        private static object ToPropertyType(object value, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt32(value));
            }
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static List<GroupMember> GetMembers(Type type)
        {
            return members.GetOrAdd(type, FindMembers);
        }

        /// <summary>
        /// Bound values first (a [DisplayInputField] whose key has no display attribute on the class
        /// or its bases is not bound), then selections and lists in [OverrideDefaultOrdering] order.
        /// </summary>
        private static List<GroupMember> FindMembers(Type type)
        {
            List<FieldDisplayAttribute> displays = new List<FieldDisplayAttribute>();
            for (Type current = type; current != null; current = current.BaseType)
            {
                displays.AddRange(current.GetCustomAttributes<FieldDisplayAttribute>(false));
            }

            List<KeyValuePair<int, GroupMember>> found = new List<KeyValuePair<int, GroupMember>>();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                GroupMember member = new GroupMember { Property = property };
                DisplayInputFieldAttribute input = property.GetCustomAttribute<DisplayInputFieldAttribute>();
                if (input != null)
                {
                    member.Display = displays.FirstOrDefault(x => x.FieldName == input.FieldName);
                    if (member.Display == null)
                    {
                        continue;
                    }
                }
                else
                {
                    member.Choices = property.GetCustomAttribute<AppendSelectionAttribute>()?.Types;
                    member.ListName = property.GetCustomAttribute<PropertyGroupListAttribute>()?.FieldName;
                    if (member.Choices == null && member.ListName == null)
                    {
                        continue;
                    }
                }

                int order = member.Display != null ? int.MinValue :
                    property.GetCustomAttribute<OverrideDefaultOrderingAttribute>()?.Order ?? 0;
                found.Add(new KeyValuePair<int, GroupMember>(order, member));
            }
            return found.OrderBy(x => x.Key).Select(x => x.Value).ToList();
        }

        #endregion Structure
    }
}

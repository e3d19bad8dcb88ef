// Stand-in for the engine: game objects and the deep copy behind Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new RectTransform());
            EngineLoop.Register(this);
        }

        // Always a RectTransform, so it is also what GetComponent<RectTransform>() returns.
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            EngineLoop.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            if (components[0] is T transformComponent)
            {
                return transformComponent;
            }

            T component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            EngineLoop.Refresh(this);
            return component;
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Without an argument inactive objects are searched too, as callers rely on.
        public T GetComponentInChildren<T>(bool includeInactive = true) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Walk().Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Walk() =>
            new[] { this }.Concat(transform.children.ToArray().SelectMany(child => child.gameObject.Walk()));

        internal void DestroyNow()
        {
            foreach (GameObject gameObject in Walk().ToArray())
            {
                gameObject.components.ForEach(component => EngineLoop.Shutdown(component));
                gameObject.destroyed = true;
                EngineLoop.Unregister(gameObject);
            }

            transform.SetParent(null, false);
        }
    }

    // Instantiate copies fields as the engine's serialization would (values, arrays, lists, [Serializable] classes),
    // references into the copied hierarchy pointing at the copies; other references keep the new instance's value.
    internal static class Cloner
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Dictionary<Object, Object> Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyHierarchy(original, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component).ToArray())
            {
                CopyFields(pair.Key, pair.Value, map);
            }

            root.name = original.name + "(Clone)";
            root.transform.SetParent(parent, false);
            return map;
        }

        private static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.active = original.active;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original.components.Skip(1))
            {
                Component clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }

            foreach (Transform child in original.transform.children)
            {
                CopyHierarchy(child.gameObject, map).transform.AttachTo(copy.transform);
            }

            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(Instance))
                {
                    if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute)) &&
                        TryCopy(field.GetValue(source), map, out object copy))
                    {
                        field.SetValue(target, copy);
                    }
                }
            }
        }

        private static bool TryCopy(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            Type type = value?.GetType();
            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                return true;
            }

            if (type == null || type.IsValueType || value is string)
            {
                return true;
            }

            if (value is IList && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                IList result = type.IsArray ? (IList)((Array)value).Clone() : (IList)Activator.CreateInstance(type, value);
                for (int i = 0; i < result.Count; i++)
                {
                    if (!TryCopy(result[i], map, out object item))
                    {
                        return false;
                    }

                    result[i] = item;
                }

                copy = result;
                return true;
            }

            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly &&
                !typeof(Delegate).IsAssignableFrom(type))
            {
                copy = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map);
                return true;
            }

            return false;
        }
    }
}

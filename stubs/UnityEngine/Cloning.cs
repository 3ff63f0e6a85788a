// Engine stand-in: plain replacement of the engine's serialized-field handling and Instantiate (not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloning
    {
        private static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        // Public and [SerializeField] instance fields of the class and all its bases (no delegates).
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (serializedFields.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type current = type; current != null; current = current.BaseType)
            {
                foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)
                        && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            return serializedFields[type] = fields.ToArray();
        }

        // Unset serialized arrays and lists are empty, and an unset curve is an empty curve.
        internal static void FillEmptyCollections(Component component)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                Type type = field.FieldType;
                if (type.IsValueType || field.GetValue(component) != null)
                {
                    continue;
                }
                if (type.IsArray)
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (IsList(type) && !type.IsAbstract)
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
                else if (type == typeof(AnimationCurve))
                {
                    field.SetValue(component, new AnimationCurve());
                }
            }
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                // Unity's Instantiate also copies other objects, such as ScriptableObjects or
                // materials; here anything that is not a GameObject or a Component throws.
                throw new ArgumentException($"Instantiate clones game objects and components, not {original?.GetType().Name ?? "null"}.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component From, Component To)> pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(source, null, map, pairs);

            foreach ((Component from, Component to) in pairs)
            {
                foreach (FieldInfo field in SerializedFields(from.GetType()))
                {
                    field.SetValue(to, Repoint(field.GetValue(from), map));
                }
            }
            if (position.HasValue)
            {
                root.transform.localPosition = position.Value;
                root.transform.localRotation = rotation.Value;
            }
            if (source.activeSelf)
            {
                root.SetActive(true);
            }
            return map[original];
        }

        // The copy's root stays inactive until every field is filled, so nothing wakes early.
        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            // Every copy keeps its source's name, while Unity appends "(Clone)" to the name of the
            // instantiated root.
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActiveQuietly(parent is not null && source.activeSelf);
            if (parent is not null)
            {
                copy.transform.parentTransform = parent;
                parent.childList.Add(copy.transform);
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            pairs.Add((source.transform, copy.transform));
            foreach (Component component in source.componentList)
            {
                if (!ReferenceEquals(component, source.transform))
                {
                    Component added = copy.AddComponent(component.GetType());
                    map[component] = added;
                    pairs.Add((component, added));
                }
            }
            foreach (Transform child in source.transform.childList)
            {
                CloneTree(child.gameObject, copy.transform, map, pairs);
            }
            return copy;
        }

        // References into the cloned hierarchy point at the copies; arrays and lists are copied element-wise.
        private static object Repoint(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object reference:
                    return map.TryGetValue(reference, out Object copy) ? copy : reference;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(Repoint(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when IsList(list.GetType()):
                    IList listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(Repoint(item, map));
                    }
                    return listCopy;
                default:
                    // Other references, such as instances of [Serializable] plain classes, stay
                    // shared with the original here, while Unity's serializer gives the copy its
                    // own deep copy of them.
                    return value;
            }
        }

        private static bool IsList(Type type)
        {
            for (Type current = type; current != null; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

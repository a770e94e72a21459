// Stand-in for the Unity engine's serialization: Instantiate copies an object's hierarchy with its
// components and serialized field values, and references inside the copied hierarchy point at
// the copies. Serialized fields are the public ones and those marked [SerializeField], of the
// types Unity saves: numbers, strings, enums, vectors, colours, layer masks, engine objects, and
// arrays and lists of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Unity's Instantiate can also clone other objects, such as a ScriptableObject, but
            // this stub takes only a GameObject or a component. For anything else it throws the
            // same null-object error, even when the argument is not null.
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            if (parent != null)
            {
                copy.transform.parent_ = parent;
                parent.children.Add(copy.transform);
            }
            else
            {
                Engine.AddRoot(copy);
            }
            Engine.Refresh(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, true);
            copy.isAsset = false;
            copy.activeSelf_ = source.activeSelf_;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                component.gameObject = copy;
                copy.components.Add(component);
                map[c] = component;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parent_ = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                field.SetValue(to, Remap(field.GetValue(from), map));
            }
            if (from is Behaviour b)
            {
                ((Behaviour)to).enabled_ = b.enabled_;
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array)
            {
                var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(Remap(array.GetValue(i), map), i);
                }
                return result;
            }
            if (value is IList list)
            {
                var result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    result.Add(Remap(item, map));
                }
                return result;
            }
            return value;
        }

        /// <summary>The fields Unity saves, from the type up to the engine's own base classes.</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out List<FieldInfo> fields))
            {
                fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool marked = f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute)) : f.IsDefined(typeof(SerializeField));
                        if (marked && !f.IsInitOnly && IsSerializable(f.FieldType))
                        {
                            fields.Add(f);
                        }
                    }
                }
                fieldCache[type] = fields;
            }
            return fields;
        }

        internal static bool IsSerializable(Type type)
        {
            if (type.IsArray)
            {
                return IsPlain(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsPlain(type.GetGenericArguments()[0]);
            }
            return IsPlain(type);
        }

        /// <summary>
        /// Unity also saves fields of [Serializable] classes and structs and of types such as
        /// Vector4, Rect and Color32. This stub copies only the types listed here, so any other
        /// field of a clone keeps the value its constructor gave it.
        /// </summary>
        private static bool IsPlain(Type type) =>
            type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector2) || type == typeof(Vector3)
            || type == typeof(Quaternion) || type == typeof(Color) || type == typeof(LayerMask) || typeof(Object).IsAssignableFrom(type);
    }
}

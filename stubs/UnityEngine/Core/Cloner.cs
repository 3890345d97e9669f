// Stand-in for Unity's Instantiate (engine, not rebuilt): clones a hierarchy with its components' serialized fields, remapping
// references to objects inside the clone, as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Copies objects the way Unity's serialization copies them.</summary>
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so)
                {
                    ScriptableObject.Awaken(so);
                }
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var cloneRoot = CloneTree(sourceGo, map);
            cloneRoot.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component)
                {
                    if (pair.Key is ISerializationCallbackReceiver before)
                    {
                        before.OnBeforeSerialize();
                    }
                    CopyFields(pair.Key, pair.Value, map, 0);
                    if (pair.Value is ISerializationCallbackReceiver after)
                    {
                        after.OnAfterDeserialize();
                    }
                }
            }
            var t = cloneRoot.transform;
            if (parent != null)
            {
                t.SetParentSilently(parent);
                if (worldSpace)
                {
                    t.position = sourceGo.transform.position;
                    t.rotation = sourceGo.transform.rotation;
                }
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            if (cloneRoot.activeInHierarchy)
            {
                EngineLoop.Activate(cloneRoot);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, true);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.SetActiveRaw(source.activeSelf);
            map[source] = clone;
            foreach (var c in source.components)
            {
                if (c.destroyed)
                {
                    continue;
                }
                var copy = clone.AttachNew(c.GetType());
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParentSilently(clone.transform);
            }
            return clone;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (var type = from.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                bool engineType = type.Assembly == EngineAssembly;
                foreach (var f in type.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (!engineType && !IsSerialized(f))
                    {
                        continue;
                    }
                    var value = f.GetValue(from);
                    if (TryCopyValue(value, f.FieldType, map, depth, engineType, out var copied))
                    {
                        f.SetValue(to, copied);
                    }
                }
            }
        }

        /// <summary>Gives a new script's serialized fields what Unity's serializer gives them: empty strings, arrays and lists,
        /// and a new instance of each serializable class.</summary>
        internal static void InitSerializedDefaults(object obj, int depth)
        {
            for (var type = obj.GetType(); type != null && type != typeof(object) && type.Assembly != EngineAssembly; type = type.BaseType)
            {
                foreach (var f in type.GetFields(Fields))
                {
                    // Only IsSerialized is checked here, not [NonSerialized], so a public field
                    // marked NonSerialized that is null still receives a default in this stub;
                    // Unity's serializer never touches such a field.
                    if (f.IsInitOnly || f.IsLiteral || !IsSerialized(f) || f.GetValue(obj) != null)
                    {
                        continue;
                    }
                    var t = f.FieldType;
                    object value = null;
                    if (t == typeof(string))
                    {
                        value = "";
                    }
                    else if (t.IsArray)
                    {
                        value = Array.CreateInstance(t.GetElementType(), 0);
                    }
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        value = Activator.CreateInstance(t);
                    }
                    else if (depth < 7 && t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                        && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        value = Activator.CreateInstance(t, true);
                        InitSerializedDefaults(value, depth + 1);
                    }
                    if (value != null)
                    {
                        f.SetValue(obj, value);
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic)
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
        }

        /// <summary>The copy of a serialized value: objects inside the clone are remapped, lists and serializable classes copied deep.</summary>
        static bool TryCopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth, bool engineType, out object copy)
        {
            copy = value;
            // A null string, array, list or [Serializable] class value stays null in the clone
            // here, while Unity's serializer gives such a field an empty or new value when it
            // copies. In Unity only Object references and SerializeReference fields keep a null.
            if (value == null)
            {
                return true;
            }
            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out var mapped) ? mapped : obj;
                return true;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return true;
            }
            if (depth > 10)
            {
                return false;
            }
            if (value is Array array)
            {
                var element = type.GetElementType();
                var result = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopyValue(array.GetValue(i), element, map, depth + 1, engineType, out var item))
                    {
                        result.SetValue(item, i);
                    }
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.GetGenericArguments()[0];
                var result = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    TryCopyValue(item, element, map, depth + 1, engineType, out var itemCopy);
                    result.Add(itemCopy);
                }
                copy = result;
                return true;
            }
            if (type.Assembly == typeof(object).Assembly || type.Namespace?.StartsWith("System") == true)
            {
                return type.IsValueType;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != EngineAssembly)
            {
                return false;
            }
            if (value is ISerializationCallbackReceiver before)
            {
                before.OnBeforeSerialize();
            }
            // Each occurrence gets its own new instance, so two SerializeReference fields that
            // share one object in the original end up with two separate copies here; Unity keeps
            // such a reference shared within the cloned object.
            copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyFields(value, copy, map, depth + 1);
            if (copy is ISerializationCallbackReceiver after)
            {
                after.OnAfterDeserialize();
            }
            return true;
        }
    }

    /// <summary>Lets a class take part in serialization, as a dictionary keeping its entries in lists does.</summary>
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}

// Stand-in for the Unity engine: the copying behind Object.Instantiate.
// A GameObject tree is cloned with its components; component fields (public and private) are
// copied as Unity serializes them: values, strings, engine objects (references into the cloned
// tree point to the clones), arrays and lists of those, [Serializable] classes (copied, depth 10).
// Other fields (dictionaries, delegates, [NonSerialized]) keep what the clone's constructor set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Instantiate copies only serialized fields: public ones, or private ones marked
    /// SerializeField, and never readonly ones. Here copyFields takes every instance field not
    /// marked NonSerialized, so private, readonly and auto-property backing fields are copied as
    /// well.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags InstanceAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;

        enum Kind { Value, EngineObject, Array, List, Serializable, Skip }

        sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        static readonly Dictionary<Type, Kind> kinds = new Dictionary<Type, Kind>();

        internal static Object instantiate(Object original, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).gameObject;
            if (source == null) return original.cloneAsset();

            Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
            List<Component> sourceComponents = new List<Component>();
            GameObject clone = cloneTree(source, null, map, sourceComponents);
            clone.name = source.name + "(Clone)";
            foreach (Component c in sourceComponents) copyComponent(c, (Component)map[c], map);

            Transform st = source.transform, ct = clone.transform;
            if (parent != null)
            {
                ct.parentInternal = parent;
                parent.childList.Add(ct);
            }
            if (hasPose)
            {
                ct.position = position;
                ct.rotation = rotation;
            }
            else if (parent == null || worldPositionStays)
            {
                ct.position = st.position;
                ct.rotation = st.rotation;
            }
            Engine.awakenTree(clone);
            return map[original] as Object;
        }

        static GameObject cloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> sourceComponents)
        {
            GameObject g = new GameObject(source.name, false);
            g.selfActive = source.activeSelf;
            g.tag = source.tag;
            g.layer = source.layer;
            g.hideFlags = source.hideFlags;
            map[source] = g;
            Transform st = source.transform, t = g.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (parent != null)
            {
                t.parentInternal = parent;
                parent.childList.Add(t);
            }
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.attach(g);
                g.components.Add(copy);
                map[c] = copy;
                sourceComponents.Add(c);
            }
            foreach (Transform child in st.childList)
                cloneTree(child.gameObject, t, map, sourceComponents);
            return g;
        }

        static bool engineCore(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(Transform);
        }

        static void copyComponent(Component source, Component copy, Dictionary<object, object> map)
        {
            Behaviour b = source as Behaviour;
            if (b != null) ((Behaviour)copy).isEnabled = b.isEnabled;
            for (Type t = source.GetType(); t != null && !engineCore(t); t = t.BaseType)
                copyFields(t, source, copy, map, 0);
        }

        static void copyFields(Type t, object source, object copy, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in t.GetFields(InstanceAll))
            {
                if (f.IsNotSerialized) continue;
                object value;
                if (copyValue(f.FieldType, f.GetValue(source), map, depth, out value)) f.SetValue(copy, value);
            }
        }

        static Kind kindOf(Type type)
        {
            Kind k;
            if (kinds.TryGetValue(type, out k)) return k;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) k = Kind.Value;
            else if (typeof(Object).IsAssignableFrom(type)) k = Kind.EngineObject;
            else if (type.IsArray && type.GetArrayRank() == 1) k = kindOf(type.GetElementType()) == Kind.Skip ? Kind.Skip : Kind.Array;
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) k = kindOf(type.GetGenericArguments()[0]) == Kind.Skip ? Kind.Skip : Kind.List;
            else if (type.IsClass && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) && type.IsSerializable && !isFramework(type)) k = Kind.Serializable;
            else k = Kind.Skip;
            kinds[type] = k;
            return k;
        }

        static bool isFramework(Type type)
        {
            return type.Assembly == typeof(object).Assembly || (type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System.")));
        }

        // The copy of one field value; false when such a field is not copied.
        static bool copyValue(Type declared, object value, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            Kind kind = kindOf(declared);
            if (kind == Kind.Skip) return false;
            // A null field of a [Serializable] class type stays null here, while Unity's
            // serializer fills such a field with a new instance.
            if (value == null || kind == Kind.Value) return true;
            if (kind == Kind.EngineObject)
            {
                object mapped;
                if (map.TryGetValue(value, out mapped)) result = mapped;
                return true;
            }
            if (depth >= MaxDepth) { result = null; return true; }
            if (kind == Kind.Array)
            {
                Array src = (Array)value;
                Type element = declared.GetElementType();
                Array arr = Array.CreateInstance(element, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object v;
                    copyValue(element, src.GetValue(i), map, depth + 1, out v);
                    arr.SetValue(v, i);
                }
                result = arr;
                return true;
            }
            if (kind == Kind.List)
            {
                Type element = declared.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(declared);
                foreach (object item in (IList)value)
                {
                    object v;
                    copyValue(element, item, map, depth + 1, out v);
                    list.Add(v);
                }
                result = list;
                return true;
            }
            // [Serializable] class: a new instance with its fields copied.
            Type actual = value.GetType();
            if (kindOf(actual) != Kind.Serializable) return true;
            object existing;
            // An instance reached twice maps to one copy, so shared references stay shared;
            // Unity's plain serialization gives each field its own separate copy.
            if (map.TryGetValue(value, out existing)) { result = existing; return true; }
            object copy = RuntimeHelpers.GetUninitializedObject(actual);
            ConstructorInfo ctor = actual.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) ctor.Invoke(copy, null);
            map[value] = copy;
            for (Type t = actual; t != null && t != typeof(object); t = t.BaseType)
                copyFields(t, value, copy, map, depth + 1);
            result = copy;
            return true;
        }
    }
}

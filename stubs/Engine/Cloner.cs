// Stand-in of Unity's Object.Instantiate: copies an object with its children and components.
// Components get the fields the engine serializes (public or [SerializeField] fields of a
// script, every field of an engine component); references to objects inside the original point
// at their copies, and arrays, lists, events and [Serializable] classes are copied, not shared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.name = original.name + "(Clone)";
            bool active = original.activeSelf;
            copy.activeSelfFlag = false;
            copy.isAsset = false;
            copy.transform.parentTransform = parent;
            if (parent != null) parent.children.Add(copy.transform);
            else EngineLoop.AddRoot(copy);
            copy.SetActive(active);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            Transform ot = original.transform;
            Transform t = (Transform)Activator.CreateInstance(ot.GetType());
            GameObject copy = new GameObject(original.name, t);
            copy.isAsset = false;
            copy.tag = original.tag;
            copy.activeSelfFlag = original.activeSelfFlag;
            CopyFields(ot, t, map);
            map[original] = copy;
            map[ot] = t;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                copy.AddComponentInternal(cc);
                map[c] = cc;
            }
            foreach (Transform child in ot.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.parentTransform = t;
                t.children.Add(cc.transform);
            }
            return copy;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            bool engine = IsEngineType(from.GetType());
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "parentTransform" || f.Name == "children" || f.IsInitOnly) continue;
                    if (!engine && !Serialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            Type t = f.FieldType;
            return !typeof(Delegate).IsAssignableFrom(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) && t != typeof(Coroutine);
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            // A null field stays null in the copy. Unity instead gives a [Serializable] class
            // field a new instance and an array an empty one.
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out Object c) ? c : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (v is Events.UnityEventBase e) return e.Copy(map);
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy = Activator.CreateInstance(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
                return copy;
            }
            // Other reference types are shared with the original here. Unity instead leaves a
            // field of a class that is not [Serializable] at the value the new copy is built with.
            return v;
        }
    }
}

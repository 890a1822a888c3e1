// Stand-in of the Unity engine's scene and prefab files: one small JSON layout format for both.
// A layout object: {"name", "tag", "active", "position": [x,y,z], "rotation": [x,y,z] (Euler),
// "scale": [x,y,z], "components": [{"type": "TypeName", "field": value, ...}], "children": [...]}.
// A prefab file holds one object; a scene file holds {"objects": [...]}. Field values are numbers,
// strings, bools, [x,y(,z)] vectors, [r,g,b(,a)] colours, a Resources path for a Sprite or an
// AudioClip, "@Root/Child" for another object of the same file (or its component of the field's
// type), arrays of these, and for an event (onClick, onValueChanged) a list of bindings
// {"target": "@path", "method": "Name", "Type.Name" or "GameObject.SetActive", "arg": optional argument}.
// A "RectTransform" entry makes the object's transform a RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Layout
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static GameObject LoadPrefab(string file)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                Builder b = new Builder();
                GameObject root = b.Create(doc.RootElement, null, "");
                b.Bind();
                return root;
            }
        }

        /// <summary>Builds a scene's objects, then wakes them, root by root.</summary>
        public static void LoadScene(string file)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                Builder b = new Builder();
                List<(GameObject, bool)> roots = new List<(GameObject, bool)>();
                foreach (JsonElement e in doc.RootElement.GetProperty("objects").EnumerateArray())
                {
                    GameObject go = b.Create(e, null, "");
                    roots.Add((go, go.activeSelfFlag));
                    go.activeSelfFlag = false;
                    go.isAsset = false;
                    EngineLoop.AddRoot(go);
                }
                b.Bind();
                foreach (var (go, active) in roots) go.SetActive(active);
            }
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .Where(x => typeof(Component).IsAssignableFrom(x) && (x.FullName == name || x.Name == name))
                .OrderBy(x => x.FullName == name ? 0 : 1).FirstOrDefault();
            if (t == null) throw new Exception("Layout: no component type " + name);
            return types[name] = t;
        }

        class Builder
        {
            readonly Dictionary<string, GameObject> paths = new Dictionary<string, GameObject>();
            readonly List<(Component, JsonElement)> pending = new List<(Component, JsonElement)>();

            internal GameObject Create(JsonElement e, Transform parent, string parentPath)
            {
                string name = e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject";
                JsonElement comps = e.TryGetProperty("components", out JsonElement c) ? c : default;
                bool rect = comps.ValueKind == JsonValueKind.Array && comps.EnumerateArray().Any(x => x.GetProperty("type").GetString() == "RectTransform");
                GameObject go = new GameObject(name, rect ? new RectTransform() : new Transform());
                if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
                if (e.TryGetProperty("active", out JsonElement active)) go.activeSelfFlag = active.GetBoolean();
                Transform t = go.transform;
                if (e.TryGetProperty("position", out JsonElement p)) t.localPosition = (Vector3)Convert(p, typeof(Vector3));
                if (e.TryGetProperty("rotation", out JsonElement r)) t.localRotation = Quaternion.Euler((Vector3)Convert(r, typeof(Vector3)));
                if (e.TryGetProperty("scale", out JsonElement s)) t.localScale = (Vector3)Convert(s, typeof(Vector3));
                if (parent != null)
                {
                    go.isAsset = false;
                    t.parentTransform = parent;
                    parent.children.Add(t);
                }
                string path = parentPath.Length == 0 ? name : parentPath + "/" + name;
                if (!paths.ContainsKey(path)) paths[path] = go;
                if (comps.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement ce in comps.EnumerateArray())
                    {
                        string type = ce.GetProperty("type").GetString();
                        Component comp = type == "RectTransform" ? t : (Component)Activator.CreateInstance(FindType(type));
                        if (comp != t) go.AddComponentInternal(comp);
                        pending.Add((comp, ce));
                    }
                if (e.TryGetProperty("children", out JsonElement children))
                    foreach (JsonElement ch in children.EnumerateArray()) Create(ch, t, path);
                return go;
            }

            internal void Bind()
            {
                foreach (var (comp, e) in pending)
                    foreach (JsonProperty prop in e.EnumerateObject())
                        if (prop.Name != "type") Set(comp, prop.Name, prop.Value);
            }

            void Set(object target, string member, JsonElement value)
            {
                for (Type t = target.GetType(); t != null; t = t.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    FieldInfo f = t.GetField(member, flags);
                    if (f != null)
                    {
                        if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) BindEvent((UnityEventBase)f.GetValue(target), value);
                        else f.SetValue(target, Convert(value, f.FieldType));
                        return;
                    }
                    PropertyInfo p = t.GetProperty(member, flags);
                    if (p != null && p.CanWrite)
                    {
                        p.SetValue(target, Convert(value, p.PropertyType));
                        return;
                    }
                }
                throw new Exception("Layout: " + target.GetType().Name + " has no member " + member);
            }

            GameObject Resolve(string reference)
            {
                if (!paths.TryGetValue(reference.Substring(1), out GameObject go))
                    throw new Exception("Layout: no object at " + reference);
                return go;
            }

            void BindEvent(UnityEventBase ev, JsonElement bindings)
            {
                foreach (JsonElement b in bindings.EnumerateArray())
                {
                    GameObject go = Resolve(b.GetProperty("target").GetString());
                    string method = b.GetProperty("method").GetString();
                    string typeName = null;
                    int dot = method.LastIndexOf('.');
                    if (dot > 0) { typeName = method.Substring(0, dot); method = method.Substring(dot + 1); }
                    // "GameObject.SetActive" targets the object itself, as the engine's events can.
                    Object target = typeName == "GameObject" ? go : go.components.FirstOrDefault(c => (typeName == null || c.GetType().Name == typeName || c.GetType().FullName == typeName)
                        && c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Any(m => m.Name == method));
                    if (target == null) throw new Exception("Layout: no method " + method + " on " + go.name);
                    object arg = null;
                    if (b.TryGetProperty("arg", out JsonElement a))
                        arg = a.ValueKind == JsonValueKind.String ? a.GetString() : a.ValueKind == JsonValueKind.Number ? (object)a.GetDouble() : a.GetBoolean();
                    ev.AddPersistentListener(target, method, arg);
                }
            }

            object Convert(JsonElement v, Type type)
            {
                if (v.ValueKind == JsonValueKind.Null) return null;
                if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
                {
                    float[] n = v.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray();
                    if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                    if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
                    return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    string s = v.GetString();
                    if (type == typeof(Sprite)) return Resources.Load<Sprite>(s);
                    if (type == typeof(AudioClip)) return Resources.Load<AudioClip>(s);
                    GameObject go = Resolve(s);
                    if (type == typeof(GameObject)) return go;
                    Component comp = go.GetComponent(type);
                    if (comp == null) throw new Exception("Layout: no " + type.Name + " on " + s);
                    return comp;
                }
                if (type.IsArray)
                {
                    Type et = type.GetElementType();
                    JsonElement[] items = v.EnumerateArray().ToArray();
                    Array a = Array.CreateInstance(et, items.Length);
                    for (int i = 0; i < items.Length; i++) a.SetValue(Convert(items[i], et), i);
                    return a;
                }
                if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
                if (type == typeof(string)) return v.GetString();
                if (type == typeof(bool)) return v.GetBoolean();
                if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type);
                object obj = Activator.CreateInstance(type);
                foreach (JsonProperty prop in v.EnumerateObject()) Set(obj, prop.Name, prop.Value);
                return obj;
            }
        }
    }
}

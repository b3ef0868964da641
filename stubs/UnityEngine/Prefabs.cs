// Stand-in for Unity's prefab assets: builds a prefab's object tree from its layout file (Resources/<path>.prefab).
// A layout is one JSON object a node: "name", optional "active", "tag", "layer", "pos" [x, y, z], "components" (type
// name -> the serialized fields to set) and "children". A field of a Unity object type names an object by its path
// from the root ("." for the root itself), or else a Resources path; a UnityEvent lists its calls by target and method.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Prefabs
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static GameObject Build(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                var filled = new List<KeyValuePair<Component, JsonElement>>();
                GameObject root = Node(doc.RootElement, null, filled);
                Func<string, Type, Object> resolve = (value, type) => Resolve(root, value, type);
                foreach (KeyValuePair<Component, JsonElement> pair in filled)
                {
                    // A list or array the layout leaves out is empty, as Unity gives it.
                    foreach (FieldInfo f in Serialization.SerializedFields(pair.Key.GetType()))
                        if (f.GetValue(pair.Key) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                            f.SetValue(pair.Key, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
                    Serialization.Fill(pair.Key, pair.Value, resolve);
                }
                return root;
            }
        }

        static GameObject Node(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> filled)
        {
            JsonElement v;
            var go = new GameObject(e.GetProperty("name").GetString(), true);
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("active", out v)) go.m_Active = v.GetBoolean();
            if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
            if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
            if (e.TryGetProperty("components", out v))
                foreach (JsonProperty c in v.EnumerateObject())
                {
                    Type type = TypeOf(c.Name);
                    Component component = go.GetComponent(type) ?? go.AddComponent(type);
                    filled.Add(new KeyValuePair<Component, JsonElement>(component, c.Value));
                }
            if (e.TryGetProperty("pos", out v)) go.transform.localPosition = new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle());
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement child in v.EnumerateArray()) Node(child, go.transform, filled);
            return go;
        }

        // An object of the layout by its path, or its component of the asked type; else what Resources holds there.
        static Object Resolve(GameObject root, string value, Type type)
        {
            Transform t = value == "." ? root.transform : root.transform.Find(value);
            if (t == null) return Resources.Load(value, type);
            if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
            Component c = t.gameObject.GetComponent(type);
            if (c == null) throw new ArgumentException("layout object '" + value + "' has no " + type.Name);
            return c;
        }

        // A component type by its name (or full name), in any assembly loaded.
        static Type TypeOf(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in a.IsDynamic ? Type.EmptyTypes : a.GetExportedTypes())
                    if (typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name)) found = t;
            if (found == null) throw new ArgumentException("no component type " + name);
            return s_Types[name] = found;
        }
    }
}

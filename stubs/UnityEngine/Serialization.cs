// Stand-in for Unity's serializer: which fields are serialized, the field copy behind Instantiate, and reading
// serialized fields from JSON (JsonUtility and the prefab layouts).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    internal static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // The fields Unity would serialize on this type, base classes included (engine bookkeeping left out).
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list;
            if (s_Fields.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsLiteral || f.IsInitOnly && !IsEngine(t)) continue;
                    if (IsEngine(t) ? !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        : (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, 0))
                        list.Add(f);
                }
            s_Fields[type] = list;
            return list;
        }

        static bool IsSerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return depth == 0 && IsSerializable(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && IsSerializable(t.GetGenericArguments()[0], 1);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // ---- Instantiate ----

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // The clone runs neither OnBeforeSerialize nor OnAfterDeserialize on the copied
            // components. Unity's Instantiate goes through its serializer, so both callbacks fire
            // there.
            GameObject clone = CloneObject(source, map);
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map, 0);
            return clone;
        }

        static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, false);
            dst.m_Active = src.m_Active;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            Transform st = src.transform;
            Transform dt = dst.transform;
            if (st is RectTransform)
            {
                dt = new RectTransform();
                dt.m_GameObject = dst;
                dst.m_Components[0] = dt;
            }
            dt.CopyFrom(st);
            map[st] = dt;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = dst;
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledRaw(b.enabled);
                dst.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.gameObject.m_Destroyed) continue;
                GameObject cc = CloneObject(child.gameObject, map);
                Host.RemoveRoot(cc);
                cc.transform.m_Parent = dt;
                dt.m_Children.Add(cc.transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in this copy. Unity's serializer does not keep null for a
            // field of a [Serializable] class type, so in Unity the copy gets a new default
            // instance instead.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (depth > 7) return v;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) copy.Add(CopyValue(e, map, depth + 1));
                return copy;
            }
            if (t.IsValueType && IsEngine(t)) return v;
            object made = Activator.CreateInstance(t, true);
            CopyFields(v, made, map, depth + 1);
            return made;
        }

        // ---- JSON ----

        // Fills the serialized fields of target from a JSON object; resolve turns a text into a Unity object.
        internal static void Fill(object target, JsonElement json, Func<string, Type, Object> resolve)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                JsonElement value;
                if (json.TryGetProperty(f.Name, out value)) f.SetValue(target, Read(value, f.FieldType, f.GetValue(target), resolve));
            }
            if (target is ISerializationCallbackReceiver receiver) receiver.OnAfterDeserialize();
        }

        internal static object Read(JsonElement e, Type t, object current, Func<string, Type, Object> resolve)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0;
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (typeof(Object).IsAssignableFrom(t)) return resolve == null || e.ValueKind != JsonValueKind.String ? null : resolve(e.GetString(), t);
            if (t.IsArray)
            {
                Array a = Array.CreateInstance(t.GetElementType(), e.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Read(item, t.GetElementType(), null, resolve), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item, t.GetGenericArguments()[0], null, resolve));
                return list;
            }
            object target = current ?? Activator.CreateInstance(t, true);
            Fill(target, e, resolve);
            return target;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            // For a type derived from UnityEngine.Object, Read reaches the Object branch with a
            // null resolve, so this stub returns null. Unity's JsonUtility.FromJson throws for
            // MonoBehaviour and ScriptableObject types.
            using (JsonDocument doc = JsonDocument.Parse(json))
                return Serialization.Read(doc.RootElement, type, null, null);
        }
    }
}

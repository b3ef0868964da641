// Stand-in for Unity's Resources folder: text assets from files under 002_ValmeVia/Resources, prefabs from their
// layout files (Prefabs.cs), and a blank placeholder, named after its path, for missing art and anything else.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Resources.Load caches each result under type and path and marks it as an asset so Destroy
    /// skips it, and it reads again when the cached one was destroyed. PlayerPrefs keeps typed
    /// strings such as i:5 in a JSON file, reloading when the path changes.
    /// </summary>
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
    }

    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", "" };
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object found;
            if (s_Loaded.TryGetValue(key, out found) && found) return found;
            found = Read(path, type);
            if (found != null)
            {
                found.m_IsAsset = true;
                s_Loaded[key] = found;
            }
            return found;
        }

        static Object Read(string path, Type type)
        {
            string file = Path.Combine(Host.resourcesPath, path);
            if (type == typeof(TextAsset) || type == typeof(Object))
                foreach (string ext in s_TextExtensions)
                    if (File.Exists(file + ext) && (ext != "" || type == typeof(TextAsset)))
                        return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
            if (type == typeof(TextAsset)) return null;
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = Load(path, typeof(GameObject)) as GameObject;
                return go == null ? null : go.GetComponent(type);
            }
            if (type == typeof(GameObject) || type == typeof(Object))
                return File.Exists(file + ".prefab") ? Prefabs.Build(File.ReadAllText(file + ".prefab")) : new GameObject(Path.GetFileName(path), true);
            if (type.IsAbstract) return null;
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        /// <summary>
        /// Done at once and frees nothing; s_Loaded keeps every asset.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string s_File;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Host.dataPath, "PlayerPrefs.json");
                if (s_Values == null || s_File != file)
                {
                    s_File = file;
                    s_Values = File.Exists(file)
                        ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Writes the file on every change, where Unity saves on PlayerPrefs.Save or on quit.
            Save();
        }

        static string Get(string key, char kind)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.Length > 0 && v[0] == kind ? v.Substring(2) : null;
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static int GetInt(string key) { string v = Get(key, 'i'); return v == null ? 0 : int.Parse(v); }
        public static string GetString(string key) { return Get(key, 's') ?? ""; }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        static void Save()
        {
            Directory.CreateDirectory(Host.dataPath);
            File.WriteAllText(s_File, System.Text.Json.JsonSerializer.Serialize(s_Values));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        // Every root object, those kept by DontDestroyOnLoad too.
        public GameObject[] GetRootGameObjects() { return Host.Roots().ToArray(); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Host.activeScene }; }

        public static void LoadScene(string sceneName) { Host.LoadScene(sceneName); }

        // Loads over a few frames; with activation held it stops at 0.9, as Unity does.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            op.m_Step = o =>
            {
                if (o.progress < 0.9f) o.progress = Mathf.Min(0.9f, o.progress + 0.3f);
                else if (o.allowSceneActivation)
                {
                    Host.BuildScene(sceneName);
                    o.progress = 1f;
                    o.isDone = true;
                }
                return o.isDone;
            };
            Host.AddOperation(op);
            return op;
        }
    }
}

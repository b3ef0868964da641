// Stand-in for Unity's rendering API: cameras project points onto the screen, and renderers, materials, shaders and
// sprites keep their state; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // Half the view's height at the given distance in front of the camera.
        float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        // Pixels from the screen's bottom left corner; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 p = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfH = HalfHeight(p.z), halfW = halfH * Screen.width / Screen.height;
            return new Vector3((p.x / halfW + 1f) * 0.5f * Screen.width, (p.y / halfH + 1f) * 0.5f * Screen.height, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float halfH = HalfHeight(position.z), halfW = halfH * Screen.width / Screen.height;
            var p = new Vector3((position.x / Screen.width * 2f - 1f) * halfW, (position.y / Screen.height * 2f - 1f) * halfH, position.z);
            return t.position + t.rotation * p;
        }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        // material was asked for, so this renderer already has its own copy.
        [NonSerialized] bool m_OwnMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                m_OwnMaterial = false;
            }
        }

        // A copy of the array, as in Unity: assign it back to change it.
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); m_OwnMaterial = false; }
        }

        // The renderer's own copy of its first material, made on first use so the shared one stays as it is.
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    Material shared = sharedMaterial;
                    sharedMaterial = shared == null ? new Material() : Object.Instantiate(shared);
                    m_OwnMaterial = true;
                }
                return sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class Material : Object
    {
        // Replaced, never changed in place, so a copy made by Instantiate (a member-wise clone) does not share it.
        Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Color color = Color.white;
        public int renderQueue;
        public Shader shader;

        internal Material() { }

        void Set(string name, object value) { m_Properties = new Dictionary<string, object>(m_Properties) { [name] = value }; }

        public void SetFloat(string name, float value) { Set(name, value); }

        public float GetFloat(string name)
        {
            object v;
            return m_Properties.TryGetValue(name, out v) && v is float f ? f : 0f;
        }

        public void SetTextureOffset(string name, Vector2 value) { Set(name + "_ST", value); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        internal Shader() { }

        // Shaders come with the player: each name gives one shader asset.
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name, m_IsAsset = true };
            return s;
        }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
    }

    public static class GUI
    {
        public static Color color = Color.white;
    }

    public static class GUILayout
    {
        // Nothing is drawn.
        public static void Label(string text) { }
    }
}

// Stand-in for Unity's rendering module types (Camera, renderers, Material, textures, Sprite, Mesh, Light, GraphicsBuffer) (headless): they hold their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera", as in Unity (null when there is none).
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera"))
                        return camera;
                }
                return null;
            }
        }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float stereoSeparation { get; set; } = 0.022f;

        /// <summary>
        /// Always the whole screen here: Unity's pixelWidth and pixelHeight follow the camera's
        /// viewport rect, which this stub does not have.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // A perspective ray from the near plane through the screen point (pixels, origin bottom-left).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return ViewportPointToRay(new Vector3(pos.x / Mathf.Max(1, pixelWidth), pos.y / Mathf.Max(1, pixelHeight), pos.z));
        }

        // The same ray through a viewport point (0 to 1 across the view, origin bottom-left).
        public Ray ViewportPointToRay(Vector3 pos)
        {
            float w = Mathf.Max(1, pixelWidth);
            float h = Mathf.Max(1, pixelHeight);
            // Always a perspective ray; Unity also gives parallel rays for an orthographic camera,
            // a mode this stub has no setting for.
            float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float nx = pos.x * 2f - 1f;
            float ny = pos.y * 2f - 1f;
            var local = new Vector3(nx * tanHalf * (w / h), ny * tanHalf, 1f);
            Vector3 direction = transform.rotation * local;
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        /// <summary>
        /// Creates a material with no shader; Unity's Material has no parameterless constructor and
        /// needs a shader or another material.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            if (source == null)
                return;
            name = source.name;
            foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return m_Textures.TryGetValue("_MainTex", out var t) ? t : null; }
            set { m_Textures["_MainTex"] = value; }
        }

        public Color GetColor(string name) => m_Colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var f) ? f : 0f;
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
    }

    public class Renderer : Component
    {
        private Material m_SharedMaterial;
        private bool m_Instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; m_Instanced = false; }
        }

        // Reading gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    var copy = new Material(m_SharedMaterial);
                    copy.name = (m_SharedMaterial != null ? m_SharedMaterial.name : "Default-Material") + " (Instance)";
                    m_SharedMaterial = copy;
                    m_Instanced = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_Instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];

        public float widthMultiplier { get; set; } = 1f;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) => m_Positions[index];

        public void SetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(positions, m_Positions, n);
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Keeps only the size: no pixel data is allocated, unlike Unity's Texture2D.
        /// </summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
        private Vector2[] m_Uv = new Vector2[0];

        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh mesh
        {
            get { return m_Mesh ?? (m_Mesh = new Mesh()); }
            set { m_Mesh = value; }
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    /// <summary>
    /// Empty here: no constructor arguments, count, stride or data, unlike Unity's GraphicsBuffer.
    /// </summary>
    public sealed class GraphicsBuffer
    {
    }
}

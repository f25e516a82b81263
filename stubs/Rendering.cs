// Stand-in for Unity's rendering and the standard assets' GlobalFog: cameras, per-camera render callbacks, renderers, materials, shader values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Camera, renderer, material and global shader state are kept as plain fields and
    /// dictionaries. Camera.RenderAll goes through the enabled cameras in depth order. For each
    /// camera it only sends the per-camera messages, passing new textures to OnRenderImage.
    /// </summary>
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential,
        ExponentialSquared
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float depth;
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 5;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;

        public static Camera current { get; private set; }

        /// <summary>The enabled cameras of loaded scenes.</summary>
        public static Camera[] allCameras
        {
            get { return Engine.Live<Camera>().FindAll(c => c.enabled).ToArray(); }
        }

        public float aspect
        {
            get { return rect.width * Screen.width / Mathf.Max(1, rect.height * Screen.height); }
        }

        /// <summary>
        /// This is empty here, so a manual render sends no camera messages at all, unlike Unity,
        /// which renders the camera at once.
        /// </summary>
        public void Render()
        {
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (orthographic)
            {
                return new Vector3(0.5f + p.x / (orthographicSize * aspect) * 0.5f, 0.5f + p.y / orthographicSize * 0.5f, p.z);
            }
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(p.z) < 1E-6f ? 1E-6f : p.z;
            return new Vector3(0.5f + p.x / (z * tan * aspect) * 0.5f, 0.5f + p.y / (z * tan) * 0.5f, p.z);
        }

        /// <summary>Runs each enabled camera's render callbacks, in depth order.</summary>
        internal static void RenderAll()
        {
            List<Camera> cameras = new List<Camera>(allCameras);
            cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
            List<Renderer> renderers = Engine.Live<Renderer>();
            foreach (Camera cam in cameras)
            {
                if (cam.destroyed || !cam.enabled || !cam.gameObject.activeInHierarchy)
                {
                    continue;
                }
                current = cam;
                Engine.Send(cam.gameObject, "OnPreRender", null);
                RenderTexture source = new RenderTexture(Screen.width, Screen.height, 24);
                foreach (Component c in cam.gameObject.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed)
                    {
                        Engine.Call(mb, "OnRenderImage", source, new RenderTexture(Screen.width, Screen.height, 24));
                    }
                }
                foreach (Renderer r in renderers)
                {
                    // Every enabled renderer whose layer passes the mask gets OnWillRenderObject,
                    // even when it is out of view, unlike Unity, which sends it only for renderers
                    // the camera sees.
                    if (r.enabled && (cam.cullingMask & (1 << r.gameObject.layer)) != 0)
                    {
                        Engine.Send(r.gameObject, "OnWillRenderObject", null);
                    }
                }
                Engine.Send(cam.gameObject, "OnPostRender", null);
            }
            current = null;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] bool instanced;

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        /// <summary>The renderer's own copies of its materials, made on first read.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m));
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }

        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { sharedMaterial = value; }
        }

        public virtual Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : Bounds.Around(transform, mesh.bounds.center, mesh.bounds.size);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;

        public override Bounds bounds
        {
            get { return sharedMesh == null ? new Bounds(transform.position, Vector3.zero) : Bounds.Around(transform, sharedMesh.bounds.center, sharedMesh.bounds.size); }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Always returns true without creating anything.
        /// </summary>
        public bool Create()
        {
            return true;
        }
    }

    public class Shader : Object
    {
        static Dictionary<string, object> globals = new Dictionary<string, object>();

        /// <summary>
        /// Always gives a new shader with that name, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
        public static float GetGlobalFloat(string name) { return globals.TryGetValue(name, out object v) && v is float f ? f : 0; }

        internal static void Reset()
        {
            globals.Clear();
        }
    }

    public class Material : Object
    {
        public Shader shader;
        Dictionary<string, object> values = new Dictionary<string, object>();
        HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<string, object>(source.values);
            keywords = new HashSet<string>(source.keywords);
        }

        T Get<T>(string name)
        {
            return values.TryGetValue(name, out object v) && v is T t ? t : default(T);
        }

        public Color color { get { return values.ContainsKey("_Color") ? Get<Color>("_Color") : Color.white; } set { values["_Color"] = value; } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { values["_MainTex"] = value; } }

        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { values[name + "_ST"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get<Vector2>(name + "_ST"); }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing in this stub, so dest is never written, unlike Unity, which draws source
        /// into dest through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Starts at 3 whatever the project sets, unlike Unity, which starts at the project's
        /// default quality level.
        /// </summary>
        static int level = 3;

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1366 by 768 until SetResolution is called, unlike Unity, which reports the real
        /// window size.
        /// </summary>
        public static int width { get; private set; } = 1366;
        public static int height { get; private set; } = 768;
        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float planeDistance = 100;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>Stand-in for the standard assets' fog image effect: only its enabled flag.</summary>
    public class GlobalFog : UnityEngine.Behaviour
    {
    }
}

// Stand-in for Unity's UnityEngine components and assets: Camera, Physics/Rigidbody/RaycastHit, GeometryUtility, Renderer, Material, Texture2D, TextAsset, Resources, Light, audio, ParticleSystem, Animator, TextMesh, LayerMask (state only, no rendering/physics/audio engine).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float fieldOfView = 60f, orthographicSize = 5f;
        public bool orthographic;
        public Color backgroundColor = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);
        float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera of a scene object tagged "MainCamera".
        public static Camera main => GameObject.SceneObjects.Where(g => g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float HalfHeight(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float d = l.z == 0f ? 1E-07f : l.z, h = HalfHeight(d);
            return new Vector3(l.x / (h * aspect) * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // Point in camera space at the given depth for a viewport point.
        Vector3 ViewportToLocal(float vx, float vy, float depth)
        {
            float h = HalfHeight(depth);
            return new Vector3((2f * vx - 1f) * h * aspect, (2f * vy - 1f) * h, depth);
        }

        // As the engine's: the ray starts on the near plane and goes through the pixel.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float vx = pos.x / Screen.width, vy = pos.y / Screen.height;
            Vector3 origin = ViewportToWorld(vx, vy, nearClipPlane);
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        internal Vector3 ViewportToWorld(float vx, float vy, float depth) => transform.position + transform.rotation * ViewportToLocal(vx, vy, depth);
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera c)
        {
            float n = c.nearClipPlane, f = c.farClipPlane;
            Vector3 nbl = c.ViewportToWorld(0, 0, n), ntl = c.ViewportToWorld(0, 1, n), nbr = c.ViewportToWorld(1, 0, n), ntr = c.ViewportToWorld(1, 1, n);
            Vector3 fbl = c.ViewportToWorld(0, 0, f), ftl = c.ViewportToWorld(0, 1, f), fbr = c.ViewportToWorld(1, 0, f);
            Vector3 fwd = c.transform.forward, inside = c.transform.position + fwd * ((n + f) / 2f);
            Plane Inward(Plane p) => p.GetDistanceToPoint(inside) >= 0f ? p : new Plane(-p.normal, -p.distance);
            return new[]
            {
                Inward(new Plane(nbl, ntl, fbl)), Inward(new Plane(nbr, ntr, fbr)),
                Inward(new Plane(nbl, nbr, fbl)), Inward(new Plane(ntl, ntr, ftl)),
                new Plane(fwd, nbl), new Plane(-fwd, fbl),
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds b)
        {
            foreach (Plane p in planes)
            {
                Vector3 e = b.extents, nrm = p.normal;
                float r = e.x * Math.Abs(nrm.x) + e.y * Math.Abs(nrm.y) + e.z * Math.Abs(nrm.z);
                if (p.GetDistanceToPoint(b.center) + r < 0f) return false;
            }
            return true;
        }
    }

    public sealed class Rigidbody : Component { }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Rigidbody rigidbody;
        public Transform transform => rigidbody?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        // Nearest hit among scene objects with a Rigidbody, each the unit cube of its Transform (scaled, turned, centred).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (GameObject go in GameObject.SceneObjects)
            {
                var rb = go.GetComponent<Rigidbody>();
                // Only objects with a Rigidbody are tested, each as a box the size of its scale;
                // Unity hits Colliders of their real shape, Rigidbody or not.
                if (rb == null || ((1 << go.layer) & layerMask) == 0) continue;
                Transform t = go.transform;
                Quaternion inv = Quaternion.Inverse(t.rotation);
                Vector3 o = inv * (ray.origin - t.position), d = inv * ray.direction, s = t.lossyScale;
                float[] oc = { o.x, o.y, o.z }, dc = { d.x, d.y, d.z }, ec = { Math.Abs(s.x) / 2f, Math.Abs(s.y) / 2f, Math.Abs(s.z) / 2f };
                if (Math.Abs(o.x) <= ec[0] && Math.Abs(o.y) <= ec[1] && Math.Abs(o.z) <= ec[2]) continue;   // starts inside: no hit
                float tmin = 0f, tmax = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Math.Abs(dc[i]) < 1E-12f) { miss = Math.Abs(oc[i]) > ec[i]; continue; }
                    float t1 = (-ec[i] - oc[i]) / dc[i], t2 = (ec[i] - oc[i]) / dc[i];
                    tmin = Math.Max(tmin, Math.Min(t1, t2));
                    tmax = Math.Min(tmax, Math.Max(t1, t2));
                    miss = tmin > tmax;
                }
                if (miss || tmin > maxDistance || tmin >= best) continue;
                best = tmin;
                hitInfo = new RaycastHit { point = ray.GetPoint(tmin), distance = tmin, rigidbody = rb };
            }
            return best < float.PositiveInfinity;
        }
    }

    public static class LayerMask
    {
        /// <summary>
        /// Layer numbers come from a fixed table here, while Unity reads the project's layer
        /// settings; both give -1 for an unknown name.
        /// </summary>
        public static int NameToLayer(string layerName) =>
            layerName == "Default" ? 0 : layerName == "UI" ? 5 : layerName == "Guardian" ? 8 : -1;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// The same array comes back on every read; Unity's materials getter returns a new array of
        /// instanced materials each time.
        /// </summary>
        public Material[] materials = { new Material() };
        public Material material { get => materials[0]; set => materials[0] = value; }

        // Axis-aligned box enclosing the object's unit cube, scaled and turned.
        public Bounds bounds
        {
            // The box comes from the transform's scale as a unit cube; Unity's comes from the mesh
            // it draws.
            get
            {
                Transform t = transform;
                Vector3 h = t.lossyScale * 0.5f, ext = Vector3.zero;
                foreach (Vector3 axis in new[] { Vector3.right * Math.Abs(h.x), Vector3.up * Math.Abs(h.y), Vector3.forward * Math.Abs(h.z) })
                {
                    Vector3 a = t.rotation * axis;
                    ext += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
                }
                return new Bounds(t.position, ext * 2f);
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { name = "Default-Material"; }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        readonly Color[] _pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; _pixels = new Color[width * height]; }
        static int Wrap(int v, int n) => ((v % n) + n) % n;   // the default wrap mode repeats
        public Color GetPixel(int x, int y) => _pixels[Wrap(y, height) * width + Wrap(x, width)];
        public void SetPixel(int x, int y, Color c) => _pixels[Wrap(y, height) * width + Wrap(x, width)] = c;
        public void Apply() { }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        // Reads Resources/NAME.txt beside the program.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only TextAssets from .txt files on disk load and other types give null; Unity loads
            // any asset type from its built Resources folders.
            if (systemTypeInstance != typeof(TextAsset) || !File.Exists(file)) return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    public sealed class Light : Behaviour { }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, even after a clip that does not loop would end, unlike
        /// Unity.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Plays and records nothing; Unity plays the clip over the source without replacing its
        /// clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public void Play() { isPlaying = true; isPaused = false; }
        public void Stop() { isPlaying = false; isPaused = false; }
        public void Pause() { isPlaying = false; isPaused = true; }
    }

    public sealed class Animator : Behaviour
    {
        public string CurrentState;   // host hook: the state last played
        public void Play(string stateName) => CurrentState = stateName;
    }

    public sealed class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }
}

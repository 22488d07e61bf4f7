// Stand-in for the engine's plain rendering and physics types: renderers with materials and
// bounds, particle systems with the module settings the scripts write, the camera's projection,
// and box colliders. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureScale = new Vector2(1, 1);
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale; }
        /// <summary>
        /// The property name is ignored, so any texture name sets mainTexture; the engine sets only
        /// the named texture property.
        /// </summary>
        public void SetTexture(string property, Texture texture) => mainTexture = texture;
        /// <summary>
        /// As with SetTexture, the property name is ignored and only mainTextureScale changes,
        /// unlike the engine, which scales the named texture.
        /// </summary>
        public void SetTextureScale(string property, Vector2 scale) => mainTextureScale = scale;
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[1];
        bool ownsMaterials;
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        /// <summary>The mesh's bounds in local space; a unit cube unless the host says otherwise.</summary>
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>The first use of material(s) gives this renderer its own copies, as the engine does.</summary>
        public Material[] materials
        {
            get
            {
                if (!ownsMaterials)
                {
                    mats = Array.ConvertAll(mats, m => m == null ? null : new Material(m));
                    ownsMaterials = true;
                }
                return (Material[])mats.Clone();
            }
            set { mats = (Material[])value.Clone(); ownsMaterials = false; }
        }

        public Material material
        {
            get => materials[0];
            set { mats = (Material[])mats.Clone(); mats[0] = value; ownsMaterials = false; }
        }

        public Material sharedMaterial { get => mats[0]; set => mats[0] = value; }

        internal void ShareMaterials() { mats = (Material[])mats.Clone(); ownsMaterials = false; }

        public Bounds bounds => Collider.WorldBounds(transform, localBounds.center, localBounds.size);
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public sealed class Rigidbody : Component { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds => WorldBounds(transform, Vector3.zero, Vector3.one);

        /// <summary>The world axis-aligned box around a local box.</summary>
        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 scale = t.lossyScale;
            Quaternion rot = t.rotation;
            Vector3 half = Vector3.Scale(scale, size) / 2f;
            Vector3 ax = rot * new Vector3(half.x, 0, 0), ay = rot * new Vector3(0, half.y, 0), az = rot * new Vector3(0, 0, half.z);
            var ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(t.TransformPoint(center), ext * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => WorldBounds(transform, center, size);
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        static Camera found;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                if (found != null && found.enabled && found.gameObject.activeInHierarchy && found.gameObject.tag == "MainCamera") return found;
                foreach (GameObject go in Host.AllObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return found = c;
                    }
                return null;
            }
        }

        /// <summary>A perspective projection onto a screen of Screen.width by Screen.height pixels.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float depth = Math.Abs(v.z) < 1e-4f ? 1e-4f : v.z;
            return new Vector3(Screen.width / 2f + v.x / depth * focal, Screen.height / 2f + v.y / depth * focal, v.z);
        }
    }

    public class ParticleSystem : Component
    {
        bool playing, emissionEnabled = true;
        MinMaxCurve startSpeed = 1, startSize = 1, rateOverTime = 10;
        MinMaxGradient startColor = Color.white;
        int maxParticles = 1000;
        float radius = 1;

        public bool isPlaying => playing;
        /// <summary>
        /// Play only sets the playing flag here; the engine also starts child particle systems by
        /// default and begins emitting particles.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;
        /// <summary>
        /// Clear does nothing, since this stub simulates no particles; in the engine it removes
        /// every live particle.
        /// </summary>
        public void Clear() { }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float radius { get => ps.radius; set => ps.radius = value; }
        }

        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax;
            public MinMaxCurve(float constant) { this.constant = constantMin = constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}

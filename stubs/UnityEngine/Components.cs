// Stand-in for the Unity engine (not Unity's code): renderers and materials, audio, the animator,
// particle systems, rigidbodies and colliders, lights, canvases, joints and the editor-only
// drawing calls. What the game reads back is stored; audio, particles and animator clip events
// advance with the frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public Texture() { }

        public Texture(string name) { this.name = name; }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }

        public float GetFloat(string propertyName)
        {
            float value;
            return floats.TryGetValue(propertyName, out value) ? value : 0f;
        }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

        public Color GetColor(string propertyName)
        {
            Color value;
            return colors.TryGetValue(propertyName, out value) ? value : Color.white;
        }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }

        /// <summary>
        /// SetPass always returns true and prepares no drawing in this stub, unlike Unity, where it
        /// activates the shader pass for later GL calls.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public Material[] sharedMaterials;
        [NonSerialized] bool instanced;
        [NonSerialized] bool instancedAll;
        bool isEnabled = true;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
                instanced = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (sharedMaterials == null) sharedMaterials = sharedMaterial == null ? new Material[0] : new[] { material };
                if (!instancedAll)
                    for (int i = 0; i < sharedMaterials.Length; i++) sharedMaterials[i] = new Material(sharedMaterials[i]);
                instancedAll = true;
                return (Material[])sharedMaterials.Clone();
            }
            set
            {
                sharedMaterials = value;
                instancedAll = true;
                if (value.Length > 0) material = value[0];
            }
        }

        /// <summary>True while enabled, active and inside the main camera's view.</summary>
        public bool isVisible { get { return isEnabled && gameObject.activeInHierarchy && Host.InView(transform.position); } }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Dictionary<int, float> weights = new Dictionary<int, float>();

        public float GetBlendShapeWeight(int index)
        {
            float value;
            return weights.TryGetValue(index, out value) ? value : 0f;
        }

        public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// The channels and stream arguments are ignored here and no sample data is made; only the
        /// name and the length in seconds (samples divided by frequency) are kept.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }

        public bool LoadAudioData() { return true; }

        public bool UnloadAudioData() { return true; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float time;
        [NonSerialized] bool playing;
        [NonSerialized] bool paused;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            if (clip == null) return;
            if (time >= clip.length) time = 0;
            playing = true;
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            time = 0;
        }

        public void Pause()
        {
            if (!playing) return;
            playing = false;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            playing = true;
        }

        internal override void OnHostEnable() { if (playOnAwake) Play(); }

        internal override void OnHostDisable() { Stop(); }

        internal override void Tick()
        {
            if (!playing || clip == null) return;
            time += Time.unscaledDeltaTime * Math.Abs(pitch);
            if (time < clip.length) return;
            if (loop) time = clip.length > 0 ? time % clip.length : 0;
            else Stop();
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; private set; }

        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    /// <summary>Parameters are stored and read back. The clip events that the animations held are
    /// attached by the host: a trigger, a bool set true or a played state starts them, and each
    /// runs after its time unless the animator is disabled or deactivated first.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        List<ClipEvent> clipEvents = new List<ClipEvent>();
        [NonSerialized] List<(float at, ClipEvent what)> pending = new List<(float, ClipEvent)>();
        [NonSerialized] public readonly List<string> triggers = new List<string>();

        [Serializable]
        public class ClipEvent
        {
            public string start;
            public float time;
            public string message;
            public string childToActivate;
            public bool active = true;
        }

        /// <summary>Host: after the given trigger, bool or state, sends the message to the
        /// animator's object (an animation event).</summary>
        public void AddClipEvent(string start, float time, string message)
        {
            clipEvents.Add(new ClipEvent { start = start, time = time, message = message });
        }

        /// <summary>Host: after the given trigger, bool or state, sets the named child active (or
        /// inactive). A bool set false starts "!name".</summary>
        public void AddChildActivation(string start, float time, string child, bool active = true)
        {
            clipEvents.Add(new ClipEvent { start = start, time = time, childToActivate = child, active = active });
        }

        void Begin(string start)
        {
            foreach (ClipEvent e in clipEvents)
                if (e.start == start) pending.Add((Time.time + e.time / (speed > 0 ? speed : 1f), e));
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (value != was) Begin(value ? name : "!" + name);
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Begin(name);
        }

        /// <summary>
        /// The layer and normalizedTime arguments are ignored; playing a state only starts its
        /// attached clip events from the beginning.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { Begin(stateName); }

        /// <summary>
        /// Empty in this stub, unlike Unity, where it sets the time of an animator that is in
        /// playback mode.
        /// </summary>
        public void SetTime(double time) { }

        internal override void OnHostDisable() { pending.Clear(); }

        internal override void Tick()
        {
            if (!enabled) return;
            foreach (var p in pending.ToArray())
            {
                if (Time.time < p.at - 1e-5f) continue;
                pending.Remove(p);
                if (p.what.message != null) Host.SendMessage(gameObject, p.what.message);
                else transform.FindChild(p.what.childToActivate).gameObject.SetActive(p.what.active);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public Color startColor = Color.white;
        public float startSize = 1f;
        public float startSpeed = 1f;
        public float startLifetime = 1f;
        public float playbackSpeed = 1f;
        float shapeRadius = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float elapsed;

        public struct ShapeModule
        {
            internal ParticleSystem system;

            public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
        }

        public ShapeModule shape { get { return new ShapeModule { system = this }; } }

        public bool isPlaying { get { return playing; } }

        /// <summary>
        /// Gives 1 while playing and 0 otherwise, unlike Unity, which counts the particles that are
        /// alive.
        /// </summary>
        public int particleCount { get { return playing ? 1 : 0; } }

        /// <summary>
        /// Unlike Unity, where a stopped system stays alive until its last particles die, this
        /// turns false as soon as the system stops or its duration runs out.
        /// </summary>
        public bool IsAlive() { return playing; }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = true;
                ps.elapsed = 0;
            }
        }

        public void Stop() { Stop(true); }

        /// <summary>
        /// Ends playback at once; in Unity, Stop by default only stops emitting and lets the
        /// existing particles finish.
        /// </summary>
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = false;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            List<ParticleSystem> all = new List<ParticleSystem>();
            foreach (GameObject go in transform.Walk(true)) all.AddRange(go.GetComponents<ParticleSystem>());
            return all;
        }

        internal override void OnHostDisable() { playing = false; }

        internal override void Tick()
        {
            if (!playing) return;
            elapsed += Time.deltaTime * playbackSpeed;
            if (elapsed >= duration) playing = false;
        }
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float drag;
        public float angularDrag = 0.05f;
        public float mass = 1f;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        /// <summary>
        /// Changes velocity at once and ignores isKinematic and the constraints; Unity applies a
        /// force at the next physics step and never moves a kinematic body by force.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force / mass * Time.fixedDeltaTime; break;
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        bool isEnabled = true;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public class Joint : Component { }

    public class SpringJoint : Joint
    {
        public float spring;
        public float damper;
    }

    public class Light : Behaviour { }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    /// <summary>
    /// These drawing calls and the GL calls below draw nothing here.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }
}

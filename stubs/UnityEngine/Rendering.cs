// Stand-in for UnityEngine rendering, audio and animation: they draw nothing and keep the state src sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // Piecewise linear; a curve without keys (a blank placeholder) returns t unchanged.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys ?? Array.Empty<Keyframe>();

        public int length => keys?.Length ?? 0;

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));

        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0)
            {
                return t;
            }
            if (t <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (t <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (t - a.time) / span;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private byte[] _data = Array.Empty<byte>();

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; }

        /// <summary>
        /// No size check: Unity throws when data is shorter than width, height and format need,
        /// while this stub just keeps a copy.
        /// </summary>
        public void LoadRawTextureData(byte[] data) => _data = (byte[])data.Clone();

        /// <summary>
        /// Apply does nothing here; Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>
        /// The pivot is kept as passed, normalized 0 to 1, whereas Unity's Sprite.pivot reports it
        /// in pixels within rect: a pivot of (0.5, 0.5) on a 64×64 rect reads (32, 32) in Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetColor(string propertyName, Color value) => _properties[propertyName] = value;

        public Color GetColor(string propertyName) => _properties.TryGetValue(propertyName, out var v) && v is Color c ? c : Color.white;

        public void SetFloat(string propertyName, float value) => _properties[propertyName] = value;

        public float GetFloat(string propertyName) => _properties.TryGetValue(propertyName, out var v) && v is float f ? f : 0f;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial;
        [NonSerialized] private bool _ownMaterial;

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material();
                    _ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool _playing;
        internal Mesh _shapeMesh;

        public int EmittedCount { get; private set; }

        public bool isPlaying => _playing;

        public ShapeModule shape => new ShapeModule(this);

        public void Play() => _playing = true;

        public void Stop() => _playing = false;

        /// <summary>What the scene's particle target does when the emitted particles reach it.</summary>
        public Action Reached;

        /// <summary>
        /// Emit calls Reached at once, inside the same call, while Unity spawns particles that move
        /// over later frames; Play and Stop only set a flag.
        /// </summary>
        public void Emit(int count)
        {
            EmittedCount += count;
            Reached?.Invoke();
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system) => _system = system;

            public Mesh mesh
            {
                get => _system._shapeMesh;
                set => _system._shapeMesh = value;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public int samples => (int)(length * frequency);

        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip(name, frequency > 0 ? (float)lengthSamples / frequency : 0f) { channels = channels, frequency = frequency };
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float spatialBlend;
        public float dopplerLevel = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        [NonSerialized] private bool _playing;

        // The playback position in seconds; a clip that reaches its end stops, or starts over when looping.
        [NonSerialized] public float time;

        public bool isPlaying => _playing;

        public AudioClip LastOneShot { get; private set; }

        public float LastOneShotVolume { get; private set; }

        public void Play()
        {
            time = 0f;
            _playing = clip != null;
        }

        public void Stop()
        {
            time = 0f;
            _playing = false;
        }

        // Audio plays on while the game's time is scaled.
        private void Update()
        {
            if (!_playing)
            {
                return;
            }

            time += Time.unscaledDeltaTime * pitch;
            if (time >= clip.length)
            {
                time = loop && clip.length > 0f ? time % clip.length : 0f;
                _playing = loop && clip.length > 0f;
            }
        }

        /// <summary>
        /// PlayOneShot only records the clip and volume and plays nothing, leaving isPlaying and
        /// time untouched, unlike Unity, which plays the clip over the source.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            LastOneShot = oneShot;
            LastOneShotVolume = volumeScale;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _state;

        internal AnimatorStateInfo(string state) => _state = state;

        public bool IsName(string name) => _state == name || (_state != null && _state.EndsWith("." + name));
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        [NonSerialized] private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        // Kept by Instantiate, as _entered is: a prefab given a state starts its clones in it.
        private string _state;
        private bool _entered;

        // The controller's transitions: from a state to another once a bool parameter is true,
        // taken on the animator's update, the first that applies.
        private List<(string from, string parameter, string to)> _transitions = new List<(string, string, string)>();

        // Stands in for animation events: on the update after the animator enters a state, the methods
        // named for that state are called on the components of its GameObject, private ones included.
        private List<(string state, string method)> _events = new List<(string, string)>();

        public string CurrentState => _state;

        public void AddTransition(string from, string parameter, string to) => _transitions.Add((from, parameter, to));

        public void AddEvent(string state, string method) => _events.Add((state, method));

        public void Play(string stateName)
        {
            _state = stateName;
            _entered = true;
        }

        private void Update()
        {
            if (_entered)
            {
                _entered = false;
                foreach (var (_, method) in _events.Where(e => e.state == _state))
                {
                    foreach (var receiver in GetComponents<MonoBehaviour>())
                    {
                        StandIn.Engine.Send(receiver, StandIn.Engine.Find(receiver.GetType(), method));
                    }
                }
            }
            foreach (var (from, parameter, to) in _transitions)
            {
                if (_state == from && GetBool(parameter))
                {
                    Play(to);
                    return;
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(_state);

        public void SetBool(string name, bool value) => _parameters[name] = value;

        public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && v is bool b && b;

        public void SetFloat(string name, float value) => _parameters[name] = value;

        /// <summary>
        /// The trigger stays true like a bool, while Unity resets a trigger once a transition uses
        /// it; here a transition on it is taken again each time its from state is reached.
        /// </summary>
        public void SetTrigger(string name) => _parameters[name] = true;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        [NonSerialized] private float? _aspect;

        public float aspect
        {
            get => _aspect ?? (float)Screen.width / Screen.height;
            set => _aspect = value;
        }

        public int pixelWidth => Screen.width;

        public int pixelHeight => Screen.height;

        // The first active, enabled camera tagged MainCamera, else the first active one.
        public static Camera main
        {
            get
            {
                // With no camera tagged MainCamera, Unity returns null; this stub falls back to
                // the first enabled one.
                var cameras = StandIn.Engine.Cameras.Where(c => c.enabled).ToList();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        private float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        // Pinhole projection; ScreenPointToRay is its exact inverse.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z;
            float d = Math.Abs(z) < 1e-6f ? 1e-6f : z;
            float nx = local.x / (d * TanHalf * aspect);
            float ny = local.y / (d * TanHalf);
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, z);
        }

        /// <summary>
        /// The ray starts at the camera's position, whereas Unity starts it on the near clip plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / pixelWidth * 2f - 1f;
            float ny = pos.y / pixelHeight * 2f - 1f;
            var dir = new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }
}

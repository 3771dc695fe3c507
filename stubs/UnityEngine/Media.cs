// Stand-in for the Unity engine's audio, rendering assets, particles, animation and gizmos:
// plain state holders the scripts drive (sound "plays" on the engine clock for the clip's length).
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1f, pitch = 1f;
        public bool loop, playOnAwake = true;
        public int priority = 128;
        bool playing;
        float startTime;

        public void Play() { playing = clip != null; startTime = Time.time; }
        public void Stop() { playing = false; }

        // Playing until stopped, or (unless looping) until the clip's length has passed at this pitch.
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && (Time.time - startTime) * Mathf.Abs(pitch) >= clip.length) playing = false;
                return playing;
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        static AudioListener() { EngineHost.ResetEvent += () => volume = 1f; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            // Any name yields a shader, and the same object for a repeated name, whereas Unity's
            // Shader.Find returns null for a shader it cannot find.
            if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : new Color(0, 0, 0, 0); }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public class Font : Object { }

    public class TextMesh : Component { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }
        /// <summary>
        /// True whenever the renderer is enabled and its object is active, whereas Unity reports
        /// isVisible only while some camera actually renders it.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer { }

    public class LensFlare : Behaviour
    {
        public Color color = Color.white;
    }

    public class Cloth : Component
    {
        public float damping;
    }

    public class Projector : Behaviour
    {
        public Material material;
    }

    // Playing from Play until Stop (children too, as the engine does by default). No particles are
    // simulated, so Clear has nothing to remove.
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        bool playing;

        public bool isPlaying { get { return playing; } }
        public void Play(bool withChildren = true) { foreach (var p in Family(withChildren)) p.playing = true; }
        public void Stop(bool withChildren = true) { foreach (var p in Family(withChildren)) p.playing = false; }
        public void Clear(bool withChildren = true) { }
        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    // No clips are evaluated.
    public class Animator : Behaviour
    {
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { }
    }

    // Gizmos are drawn only in the editor's scene view; here the calls are accepted and draw nothing.
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}

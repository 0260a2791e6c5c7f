// Stand-in for the Unity engine's cameras, animators, audio and render data (sprites, textures,
// materials, meshes, renderers). They hold their values; sounds and animator states are printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.All<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Treats every camera as orthographic and ignores its rotation, whereas Unity's version
        /// applies the camera's own projection and orientation.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
        }
    }

    /// <summary>Plays named states; a state may have a length and an end event, as a clip's animation event.</summary>
    public class Animator : Behaviour
    {
        class State
        {
            public float length;
            public string endEvent;
        }

        Dictionary<string, State> states = new Dictionary<string, State>();
        string current;
        float stateTime;
        bool eventSent;

        public string CurrentState => current;

        /// <summary>Declares a state as the scene's controller holds it.</summary>
        public void AddState(string name, float length = 0f, string endEvent = null)
        {
            states[name] = new State { length = length, endEvent = endEvent };
        }

        public void Play(string stateName)
        {
            current = stateName;
            stateTime = 0;
            eventSent = false;
            Engine.Print("Animator " + name + ": " + stateName);
        }

        internal static void StepAll()
        {
            foreach (var a in Engine.All<Animator>().ToList())
            {
                if (a.current == null || !a.states.TryGetValue(a.current, out var s) || a.eventSent || s.endEvent == null)
                {
                    continue;
                }
                a.stateTime += Time.deltaTime;
                if (a.stateTime >= s.length - 1e-4f)
                {
                    a.eventSent = true;
                    Engine.Send(a.gameObject, s.endEvent);
                }
            }
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept; the sample count, channels, frequency and stream flag are
        /// ignored, while Unity allocates a clip with them.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    /// <summary>Playing prints the clip's name.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        public void Play()
        {
            if (isActiveAndEnabled && clip != null)
            {
                Engine.Print("Sound: " + clip.name);
            }
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (isActiveAndEnabled && oneShot != null)
            {
                Engine.Print("Sound: " + oneShot.name);
            }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, textureRect = rect, name = texture.name };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            name = shader.name;
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        internal MaterialPropertyBlock block;

        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = properties;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        /// <summary>
        /// The channel and submesh arguments are ignored, so each call replaces the single uv or
        /// triangle array, unlike Unity, which keeps them per channel and per submesh.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) => uv = uvs.ToArray();
        public void SetTriangles(List<int> inTriangles, int submesh) => triangles = inTriangles.ToArray();
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class ParticleSystem : Component
    {
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}

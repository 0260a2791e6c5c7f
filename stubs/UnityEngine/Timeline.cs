// Stand-in for Unity's Playables and Timeline: a director plays a timeline whose tracks each give a
// mixer playable with one script playable per clip. Only what the scripts and a scene use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Playables
{
    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(string id, out bool idValid);
    }

    /// <summary>A scene object an asset names: resolved through the director's reference table.</summary>
    public struct ExposedReference<T> where T : Object
    {
        public string exposedName;

        /// <summary>
        /// An unknown name or a null resolver gives null in this stub, while Unity's Resolve falls
        /// back to the reference's defaultValue, which this struct does not have.
        /// </summary>
        public T Resolve(IExposedPropertyTable resolver) => resolver?.GetReferenceValue(exposedName, out _) as T;
    }

    public struct FrameData
    {
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }

    public abstract class PlayableAsset : Object
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public class PlayableGraph
    {
        internal readonly List<Playable> playables = new List<Playable>();
        internal IExposedPropertyTable resolver;
        internal Playable root;

        public IExposedPropertyTable GetResolver() => resolver;
        /// <summary>
        /// The index is ignored and the single root is always returned, unlike Unity, where each
        /// index names its own root playable.
        /// </summary>
        public Playable GetRootPlayable(int index) => root;
    }

    public struct Playable
    {
        internal class Node
        {
            public PlayableGraph graph;
            public PlayableBehaviour behaviour;
            public List<Playable> inputs;
            public double time;
        }

        internal Node node;

        internal Playable(PlayableGraph graph, PlayableBehaviour behaviour, int inputCount)
        {
            node = new Node { graph = graph, behaviour = behaviour, inputs = Enumerable.Repeat(default(Playable), inputCount).ToList() };
            graph.playables.Add(this);
        }

        public static Playable Create(PlayableGraph graph, int inputCount = 0) => new Playable(graph, null, inputCount);

        public int GetInputCount() => node.inputs.Count;
        public Playable GetInput(int inputPort) => node.inputs[inputPort];
        public PlayableGraph GetGraph() => node.graph;
        public double GetTime() => node.time;

        /// <summary>Joins input to one of the ports made at Create, as Unity's graph.Connect does.</summary>
        internal void Connect(int inputPort, Playable input) => node.inputs[inputPort] = input;
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        Playable playable;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Create(graph, null, inputCount);

        /// <summary>The template is copied, as Unity serializes it: a new behaviour gets its public and [SerializeField] fields.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            var behaviour = new T();
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (template != null && Cloner.Serialized(f))
                {
                    f.SetValue(behaviour, f.GetValue(template));
                }
            }
            return new ScriptPlayable<T> { playable = new Playable(graph, behaviour, inputCount) };
        }

        public T GetBehaviour() => playable.node?.behaviour as T;

        public static implicit operator Playable(ScriptPlayable<T> p) => p.playable;

        public static explicit operator ScriptPlayable<T>(Playable p)
        {
            if (p.node != null && !(p.node.behaviour is T))
            {
                throw new InvalidCastException("The playable's behaviour is not a " + typeof(T).Name);
            }
            return new ScriptPlayable<T> { playable = p };
        }
    }

    /// <summary>
    /// Play builds the graph and starts every behaviour; each frame the time advances
    /// and the tracks' mixers process it. A MonoBehaviour here, a Behaviour in Unity, so the frame runs it.
    /// </summary>
    public class PlayableDirector : MonoBehaviour, IExposedPropertyTable
    {
        public PlayableAsset playableAsset;
        public bool playOnAwake = true;
        public double time;
        [SerializeField] List<string> referenceNames = new List<string>();
        [SerializeField] List<Object> referenceValues = new List<Object>();

        public PlayableGraph playableGraph { get; private set; }

        public void SetReferenceValue(string id, Object value)
        {
            int i = referenceNames.IndexOf(id);
            if (i < 0)
            {
                referenceNames.Add(id);
                referenceValues.Add(value);
            }
            else
            {
                referenceValues[i] = value;
            }
        }

        public Object GetReferenceValue(string id, out bool idValid)
        {
            int i = referenceNames.IndexOf(id);
            idValid = i >= 0;
            return idValid ? referenceValues[i] : null;
        }

        public void Play()
        {
            if (playableAsset == null)
            {
                return;
            }
            var graph = new PlayableGraph { resolver = this };
            graph.root = playableAsset.CreatePlayable(graph, gameObject);
            playableGraph = graph;
            foreach (var p in graph.playables)
            {
                p.node.behaviour?.OnGraphStart(p);
            }
        }

        void Awake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        void Update()
        {
            if (playableGraph == null)
            {
                return;
            }
            time += Time.deltaTime;
            var root = playableGraph.root;
            root.node.time = time;
            // The root is the timeline's; its inputs are the tracks' mixers.
            for (int i = 0; i < root.GetInputCount(); i++)
            {
                var mixer = root.GetInput(i);
                mixer.node.time = time;
                // Only the mixers are processed, and playerData is always null, whereas Unity
                // passes the object bound to the track; the clips' playables keep time 0 here
                // instead of getting their local clip time.
                mixer.node.behaviour?.ProcessFrame(mixer, new FrameData(), null);
            }
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    [Flags]
    public enum ClipCaps
    {
        None = 0,
    }

    public interface ITimelineClipAsset
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass)
        {
        }
    }

    public class TimelineClip
    {
        public PlayableAsset asset;
        public double start;
        public string displayName;

    }

    public abstract class TrackAsset : PlayableAsset
    {
        readonly List<TimelineClip> clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => clips;

        /// <summary>For the scene: puts a clip asset on the track from start (5 s long, Unity's default); nothing reads the duration here.</summary>
        public TimelineClip CreateClip(PlayableAsset asset, double start, double duration = 5)
        {
            var clip = new TimelineClip { asset = asset, start = start, displayName = asset.name };
            clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Create(graph, inputCount);

        /// <summary>The mixer is made first, then each clip's playable, joined to it as an input.</summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var mixer = CreateTrackMixer(graph, owner, clips.Count);
            for (int i = 0; i < clips.Count; i++)
            {
                mixer.Connect(i, clips[i].asset.CreatePlayable(graph, owner));
            }
            return mixer;
        }
    }

    public class TimelineAsset : PlayableAsset
    {
        readonly List<TrackAsset> tracks = new List<TrackAsset>();

        public IEnumerable<TrackAsset> GetOutputTracks() => tracks;

        public T CreateTrack<T>(string name = null) where T : TrackAsset, new()
        {
            var track = new T { name = name ?? typeof(T).Name };
            tracks.Add(track);
            return track;
        }

        /// <summary>The root playable: one input per track, the track's mixer.</summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var root = Playable.Create(graph, tracks.Count);
            for (int i = 0; i < tracks.Count; i++)
            {
                root.Connect(i, tracks[i].CreatePlayable(graph, owner));
            }
            return root;
        }
    }
}

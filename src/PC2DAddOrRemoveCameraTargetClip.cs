/*
 * Timeline clip asset that clones its template behaviour into each playable. It resolves the
 * exposed camera-target reference through the graph's resolver and hands on the TimelineClip the
 * track assigned.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class PC2DAddOrRemoveCameraTargetClip : PlayableAsset, ITimelineClipAsset
{
    public ExposedReference<Transform> cameraTarget;

    public PC2DAddOrRemoveCameraTargetBehaviour template = new PC2DAddOrRemoveCameraTargetBehaviour();

    public TimelineClip ClipReference { get; set; }
    public ClipCaps clipCaps
    {
        // ClipCaps.None offers no blending, looping or speed options for these clips.
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>.Create(graph, template);
        PC2DAddOrRemoveCameraTargetBehaviour clone = playable.GetBehaviour();
        clone.ClipReference = ClipReference;
        clone.cameraTarget = cameraTarget.Resolve(graph.GetResolver());
        return playable;
    }

}

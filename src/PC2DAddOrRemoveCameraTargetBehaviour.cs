/*
 * Per-clip timeline data holding a camera target and an add or remove action. It reads start time
 * from the TimelineClip its asset passes in, and OnGraphStart renames that clip by action.
 */
using UnityEngine;
using UnityEngine.Playables;

[System.Serializable]
public class PC2DAddOrRemoveCameraTargetBehaviour : PlayableBehaviour
{
    public Transform cameraTarget;
    public PC2DAddOrRemoveCameraTarget action;
    public UnityEngine.Timeline.TimelineClip ClipReference { get; set; }
    public float ClipStartTime { get { return (float)ClipReference.start; } }

    public override void OnGraphStart(Playable playable)
    {
        ClipReference.displayName = action == PC2DAddOrRemoveCameraTarget.AddCameraTarget ? "Add Camera Target" : "Remove Camera Target";
        base.OnGraphStart(playable);
    }

}

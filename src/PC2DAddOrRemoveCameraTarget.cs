/// <summary>
/// Chooses whether a timeline clip adds or removes a camera target.
/// </summary>
public enum PC2DAddOrRemoveCameraTarget
{
    AddCameraTarget,
    RemoveCameraTarget
}

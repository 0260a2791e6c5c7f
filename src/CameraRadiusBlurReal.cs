/*
 * Runs the assigned material over the camera image as a post-process, `times` passes in a row,
 * each pass reading the previous one's output. One pass blits straight from source to destination.
 * More passes bounce between up to two temporary render textures: the first pass writes tempRT,
 * middle passes write tempRT2 and exchange the references, and the last pass writes the
 * destination.
 */
using UnityEngine;

public class CameraRadiusBlurReal : MonoBehaviour 
{
    public Material material;
    public int times = 1;
    void Start () 
    {
    }

    void Update () 
    {
       
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        var bgColor = Color.black;
        bgColor.a = 0;
        // The destination is cleared to transparent black first. If `times` is 0 or negative, the
        // loop never runs and this cleared image is the result.
        Graphics.SetRenderTarget(destination);
        GL.Clear(true, true, bgColor);
        
        var iterCount = times;

        switch (iterCount)
        {
            case 1:
                Graphics.Blit(source, destination, material);
                break;

            default:
                {
                    var tempRT = RenderTexture.GetTemporary(source.width, source.height);
                    RenderTexture tempRT2 = null;

                    // A second buffer is needed only when a middle pass exists: for 2 passes it is
                    // source→tempRT→destination, and for 3 it is
                    // source→tempRT→tempRT2→destination.
                    if (iterCount > 2)
                    {
                        tempRT2 = RenderTexture.GetTemporary(source.width, source.height);
                    }
            
                    for (int i = 0; i < iterCount; ++i)
                    {
                        if (i == 0)
                        {
                            Graphics.SetRenderTarget(tempRT);
                            GL.Clear(true, true, bgColor);
                            Graphics.Blit(source, tempRT, material);
                        }
                        else if (i == iterCount - 1)
                        {
                            Graphics.Blit(tempRT, destination, material);
                        }
                        else
                        {
                            Graphics.SetRenderTarget(tempRT2);
                            GL.Clear(true, true, bgColor);
                            Graphics.Blit(tempRT, tempRT2, material);
                            // After this line tempRT must hold the newest result, because the next
                            // middle pass and the final blit both read tempRT.
                            CommonFunctions.Swap(ref tempRT, ref tempRT2);
                        }
                    }
                    RenderTexture.ReleaseTemporary(tempRT);
                    // tempRT2 is only allocated when `times` is above 2, so it is null otherwise.
                    if (tempRT2 != null)
                    {
                        RenderTexture.ReleaseTemporary(tempRT2);
                    }
                }
                break;
        }

    }
}

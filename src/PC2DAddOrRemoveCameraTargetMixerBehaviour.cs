/*
 * Track mixer that makes each clip's add or remove camera-target call once, in play mode, on the
 * frame when the root playable's time first passes that clip's start.
 */
using UnityEngine;
using UnityEngine.Playables;
using Com.LuisPedroFonseca.ProCamera2D;

public class PC2DAddOrRemoveCameraTargetMixerBehaviour : PlayableBehaviour
{

    float _currentTime;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {

        int inputCount = playable.GetInputCount();
        float time = (float)playable.GetGraph().GetRootPlayable(0).GetTime();

        for (int i = 0; i < inputCount; i++)
        {

            ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour> inputPlayable = (ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>)playable.GetInput(i);
            PC2DAddOrRemoveCameraTargetBehaviour input = inputPlayable.GetBehaviour();


            if (Application.isPlaying)
            {
                // Edge test between the last frame's time and this one. It fires when the start
                // lies in [previous, current), for example previous 1.9, now 2.1 and start 2.0.
                // Moving back before a start and forward again fires it again.
                if (_currentTime <= input.ClipStartTime && time > input.ClipStartTime)
                {

                    if (input.action == PC2DAddOrRemoveCameraTarget.AddCameraTarget)
                        ProCamera2D.Instance.AddCameraTarget(input.cameraTarget);
                    else
                        ProCamera2D.Instance.RemoveCameraTarget(input.cameraTarget);
                        
                }


            }


        }

        // Stored after the loop so every input is compared against the same previous time.
        _currentTime = time;


    }

}

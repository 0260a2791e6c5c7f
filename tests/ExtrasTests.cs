/*
 * Loads the "game2020" example scene and drives it through Play commands, Engine.Step and the
 * stubs' held input, then reads results back from Engine.Log, the recorded Graphics.Calls and the
 * game's singletons. The checks cover timeline camera targets, falling props and their sounds,
 * ambient and idle-animation timing, parallax tiles, touch and mouse input, the interact button's
 * pulse, input commands, the blur's render passes and the gizmo pass. Each test starts with its
 * own load, and the helpers step the engine one frame at a time so timings can be measured between
 * prints.
 */
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

/// <summary>
/// The extras of "game2020", played through the example's scene and commands.
/// </summary>
public class ExtrasTests
{
    static GameController Game => GameController.Instance;

    /// <summary>
    /// Used by tests that act after the scene has run a little; tests that time events from the
    /// load itself call Play.Load directly.
    /// </summary>
    static void Load()
    {
        Play.Load("game2020");
        Play.Run("wait 0.02");
    }

    /// <summary>Runs the seconds frame by frame; returns the gaps between the prints of the line, the first from the load.</summary>
    static List<float> Gaps(string line, float seconds)
    {
        var gaps = new List<float>();
        float last = 0;
        // The loop runs seconds / deltaTime steps, rounded: for 30 s at 0.02 s that is 1500, i <
        // 1499.5, and the 0.5 keeps float error in the division from adding or dropping a step.
        for (int i = 0; i < seconds / Time.deltaTime - 0.5f; i++)
        {
            // Only lines logged during this one step are searched, so a print from an earlier step
            // is never counted twice.
            int count = Engine.Log.Count;
            Engine.Step();
            if (Engine.Log.Skip(count).Contains(line))
            {
                // last starts at 0, so the first gap is the time from the load to the first print.
                gaps.Add(Time.timeSinceLevelLoad - last);
                last = Time.timeSinceLevelLoad;
            }
        }
        return gaps;
    }

    static void Touch(params (int finger, float x)[] touches)
    {
        // The held touches are replaced as a whole, so any finger not passed is lifted; Touch()
        // with no arguments lifts all of them, and every touch sits at y 200.
        Input.HeldTouches.Clear();
        Input.HeldTouches.AddRange(touches.Select(t => new Touch { fingerId = t.finger, position = new Vector2(t.x, 200) }));
        Engine.Step();
    }

    [Fact]
    public void TimelineAddsThenRemovesCameraTarget()
    {
        Play.Load("game2020");
        var timeline = (TimelineAsset)Play.Find<PlayableDirector>("Director").playableAsset;
        var clips = timeline.GetOutputTracks().First().GetClips();
        Assert.Equal(new[] { "Add Camera Target", "Remove Camera Target" }, clips.Select(c => c.displayName));
        var marker = Play.Find("TimelineTarget").transform;
        bool Targeted() => ProCamera2D.Instance.CameraTargets.Any(t => t.TargetTransform == marker);
        // The waits bracket 1 s and 3 s after the load by 0.02 s on each side: the target is added
        // between 0.98 and 1.02 s and removed between 2.98 and 3.02 s.
        Play.Run("wait 0.98");
        Assert.False(Targeted());
        Play.Run("wait 0.04");
        Assert.True(Targeted());
        Play.Run("wait 1.96");
        Assert.True(Targeted());
        Play.Run("wait 0.04");
        Assert.False(Targeted());
        Play.NoErrors();
    }

    /// <summary>The lamp falls on the light, which breaks, then on the floor; each hit plays the drop sound.</summary>
    [Fact]
    public void FallingLampBreaksLight()
    {
        Load();
        Play.StandAt(3);
        Play.StandAt(92.9f);
        Play.Run("hold J 1", "wait 0.5", "hold J 1", "wait 0.5");
        // This is checked before the extra second: the light is still whole while the lamp is
        // falling.
        Assert.True(Play.Find("Light").activeSelf);
        Play.Run("wait 1");
        Assert.Equal(2, Play.Count("Sound: clipDropOnFloor"));
        Assert.Equal(1, Play.Count("Sound: clipCrush"));
        Assert.False(Play.Find("Light").activeSelf);
        Assert.True(Play.Find("BrokenLight").activeSelf);
        Play.NoErrors();
    }

    /// <summary>The car's drop sound is only from the Floor layer: it lands on the player first.</summary>
    [Fact]
    public void CarDropSoundOnlyFromFloor()
    {
        Load();
        Play.StandAt(48);
        Play.Run("hold K 3", "wait 1.1");
        Play.StandAt(62);
        Play.Run("hold K 3", "wait 0.9");
        var car = Play.Find("Car(Clone)").transform;
        // While the car rests above y 2 no drop sound has played, so landing on something off the
        // Floor layer made none.
        Assert.True(car.position.y > 2);
        Assert.Equal(0, Play.Count("Sound: clipDropOnFloor"));
        Play.Run("wait 2");
        Assert.True(car.position.y < 0.5f);
        Assert.Equal(1, Play.Count("Sound: clipDropOnFloor"));
        Play.NoErrors();
    }

    [Fact]
    public void AmbientSoundEveryFiveToTenSeconds()
    {
        Play.Load("game2020");
        var birds = Gaps("Sound: ambientBirds", 30);
        Play.Load("game2020");
        var wind = Gaps("Sound: ambientWind", 30);
        Assert.True(birds.Count >= 2 && wind.Count >= 2);
        // The first gap counts from the load, so the first play must also come 5 to 10 s in; the
        // extra 0.05 leaves room for the step granularity.
        Assert.All(birds.Concat(wind), gap => Assert.InRange(gap, 5f, 10.05f));
        // Birds play on their own source from the prefab; the wind through the game's sfx source.
        var source = Play.Find("ObjAudioSource(Clone)");
        // This source is found after the second load, which measured the wind, yet it belongs to
        // Birds, while Wind has no child source.
        Assert.Equal(Play.Find("Birds").transform, source.transform.parent);
        Assert.Equal(0, Play.Find("Wind").transform.childCount);
        Game.sfxSource.enabled = false;
        // 11 s is longer than the 10 s maximum gap, so at least one wind play would have been due;
        // none is printed while sfxSource is disabled.
        Assert.Empty(Gaps("Sound: ambientWind", 11));
        Play.NoErrors();
    }

    [Fact]
    public void RandomAnimationPlaysOnce()
    {
        Play.Load("game2020");
        // Exactly one blink in 12 s, 1 to 5.05 s after the load: it plays once and does not
        // repeat.
        Assert.InRange(Assert.Single(Gaps("Animator Blinker: blink", 12)), 1f, 5.05f);
    }

    [Fact]
    public void ParallaxTilesWrapAroundCamera()
    {
        Load();
        Play.StandAt(60);
        var camera = Camera.main.transform.position;
        Assert.Equal(60, camera.x, 3);
        // 60 · 0.5 = 30 lags 30 behind: one whole width 19.2 is made up.
        var tiles = Play.Find<BgController>("Background").bgs;
        // Positions are compared in tenths, rounded to ints, to avoid float error: 30.0, 49.2 and
        // 68.4, which are one tile width of 19.2 apart.
        Assert.Equal(new[] { 300, 492, 684 }, tiles.Select(t => (int)System.MathF.Round(t.position.x * 10)));
        Assert.All(tiles, t => Assert.Equal(camera.y, t.position.y));
    }

    [Fact]
    public void SparkleFollowsPlayerThenRemoved()
    {
        Load();
        Play.Run("hold D 10");
        var sparkle = Play.Find("Sparkle");
        Assert.Equal(Game.player.transform.position, sparkle.transform.position);
        Play.Run("wait 2.7");
        // Unity's == counts a destroyed object as null while the reference is still set, so these
        // checks use == rather than Assert.Null.
        Assert.False(sparkle == null);
        Play.Run("wait 0.2");
        Assert.True(sparkle == null);
    }

    [Fact]
    public void BallNeverRises()
    {
        Load();
        var ball = Play.Find<Rigidbody2D>("Ball");
        ball.velocity = new Vector2(1, 5);
        Play.Run("wait 0.1");
        // The upward 5 is gone and the sideways 1 is kept; the ball sits at y 0.5.
        Assert.Equal(new Vector2(1, 0), ball.velocity);
        Assert.Equal(0.5f, ball.transform.position.y);
    }

    [Fact]
    public void TouchStickAndRightButton()
    {
        Load();
        // The stick's centre is at x 200; the dead zone is 30.
        Play.Run("touch 100 200 1");
        // 100 is 100 left of the centre, past the dead zone, so the axis is -1; 180 and 220 are
        // only 20 away, so they give 0.
        Assert.Equal(-1, VirtualJoystick.Axis.x);
        Play.Run("touch 180 200 1");
        Assert.Equal(0, VirtualJoystick.Axis.x);
        Play.Run("touch 220 200 1");
        Assert.Equal(0, VirtualJoystick.Axis.x);
        Play.Run("touch 300 200 1");
        Assert.Equal(1, VirtualJoystick.Axis.x);
        Play.Run("wait 0.02");
        // One wait later the axis is back at 0, so the command's touch does not stay held.
        Assert.Equal(0, VirtualJoystick.Axis.x);
        // Finger 0 keeps the stick though it moves to the right half; its arrival there is the button.
        Touch((0, 300));
        Touch((1, 100), (0, 1500));
        // Finger 0 now at 1500 still drives the stick to +1, while finger 1 at 100 on the left is
        // not taken as the stick.
        Assert.Equal(1, VirtualJoystick.Axis.x);
        Assert.True(VirtualJoystick.RightButtonDown);
        Touch((1, 100), (0, 1500));
        // With the same touches held one more step the button is no longer down: it is down only
        // on the step of arrival.
        Assert.False(VirtualJoystick.RightButtonDown);
        Touch();
        Input.MouseHeld = true;
        Input.mousePosition = new Vector3(100, 200, 0);
        Play.Run("wait 0.02");
        // With no touches held, the held mouse at x 100 drives the stick as a touch would.
        Assert.Equal(-1, VirtualJoystick.Axis.x);
        Play.NoErrors();
    }

    [Fact]
    public void InteractButtonPulses()
    {
        Load();
        var sprite = Game.interactButton.button;
        Play.StandAt(48);
        var alphas = Enumerable.Range(0, 100).Select(_ =>
        {
            Engine.Step();
            return sprite.IdleColor.a;
        }).ToList();
        // A step is 0.8 · 0.02 / 1 s; the sweep overshoots a bound by at most one step.
        Assert.InRange(alphas.Max(), 1f, 1.017f);
        // 0.016 per step is less than the 0.017 margin on each bound, so 1.017 and 0.183 allow one
        // overshooting step.
        Assert.InRange(alphas.Min(), 0.183f, 0.2f);
        Play.StandAt(40);
        Assert.False(Game.interactButton.gameObject.activeSelf);
        Game.player.transform.position = new Vector3(48, 1, 0);
        while (!Game.interactButton.gameObject.activeSelf)
        {
            Engine.Step();
        }
        // On the step the button reappears its alpha is 0.6, whatever value the earlier sweep had
        // reached, so the pulse restarts from a fixed value.
        Assert.Equal(0.6f, sprite.IdleColor.a, 4);
    }

    [Fact]
    public void TouchCommandsAndStickAxes()
    {
        Load();
        var input = InputController.Instance;
        // The "Jump" button of the project settings: down on its first frame, pressing until released.
        Play.Run("hold Space 2");
        Assert.True(input.GetCmdPressing(InputCmd.Jump) && input.GetCmdDown(InputCmd.Jump, 0.03f));
        Assert.False(input.GetCmdDown(InputCmd.Jump));
        Play.Run("wait 0.02");
        Assert.False(input.GetCmdPressing(InputCmd.Jump));
        input.TouchCmdDown(InputCmd.Jump);
        Assert.True(input.GetCmdDown(InputCmd.Jump) && input.GetCmdPressing(InputCmd.Jump));
        Play.Run("wait 0.02");
        // The touch press counts as down 0.02 s later but not 0.06 s later, so the default window
        // lies between those; with a 0.1 s window it lasts until 0.16 s.
        Assert.True(input.GetCmdDown(InputCmd.Jump));
        Play.Run("wait 0.04");
        Assert.False(input.GetCmdDown(InputCmd.Jump));
        Assert.True(input.GetCmdDown(InputCmd.Jump, 0.1f));
        Play.Run("wait 0.1");
        Assert.False(input.GetCmdDown(InputCmd.Jump, 0.1f));
        input.TouchCmdUp(InputCmd.Jump);
        Assert.False(input.GetCmdPressing(InputCmd.Jump));
        input.TouchCmdDown(InputCmd.Jump);
        input.TouchCmdExit(InputCmd.Jump);
        // TouchCmdExit ends pressing just as TouchCmdUp does.
        Assert.False(input.GetCmdPressing(InputCmd.Jump));
        input.ConsumeCmd(InputCmd.Jump);
        // After ConsumeCmd the command is not down even with a 1 s window that covers the press.
        Assert.False(input.GetCmdDown(InputCmd.Jump) || input.GetCmdDown(InputCmd.Jump, 1));
        Play.Run("hold D+W 1");
        // Holding D and W together gives 1/√2 ≈ 0.7071 on each axis, so the diagonal is normalised
        // in both the smoothed and the raw axis.
        Assert.Equal(0.7071f, input.GetAxisL().x, 4);
        Assert.Equal(0.7071f, input.GetAxisLRaw().y, 4);
    }

    [Fact]
    public void RadiusBlurPassesThroughTemporaries()
    {
        Load();
        const string clear = " RGBA(0.000, 0.000, 0.000, 0.000)";
        // Clears go to RenderTexture.active, so a "Clear Temporary 1" means the target was set to
        // that temporary before its blit.
        Assert.Equal(new[]
        {
            "Clear Main Camera destination" + clear, "Clear Temporary 1" + clear,
            "Blit Main Camera source -> Temporary 1 RadiusBlur", "Blit Temporary 1 -> Main Camera destination RadiusBlur",
        }, Graphics.Calls.Select(c => c.ToString()));
        Camera.main.GetComponent<CameraRadiusBlurReal>().times = 3;
        int start = Graphics.Calls.Count;
        Play.Run("wait 0.02");
        // The name "Temporary 2" comes from a count of two while taking it, so Temporary 1 is
        // still held when the second is taken; times 3 adds one middle pass.
        Assert.Equal(new[]
        {
            "Clear Main Camera destination" + clear, "Clear Temporary 1" + clear,
            "Blit Main Camera source -> Temporary 1 RadiusBlur", "Clear Temporary 2" + clear,
            "Blit Temporary 1 -> Temporary 2 RadiusBlur", "Blit Temporary 2 -> Main Camera destination RadiusBlur",
        }, Graphics.Calls.Skip(start).Select(c => c.ToString()));
        // Every temporary taken during the pass has been released.
        Assert.Empty(RenderTexture.Temporaries);
    }

    [Fact]
    public void GizmoPassMarksWaypoints()
    {
        Load();
        Play.Run("gizmos");
        // Only log lines that start with "Gizmo" are compared: one sphere of radius 0.2 for each
        // of the two points, at x 20 and 40 and y 3.
        Assert.Equal(new[] { "Gizmo sphere (20.00, 3.00, 0.00) r 0.2", "Gizmo sphere (40.00, 3.00, 0.00) r 0.2" },
            Engine.Log.Where(l => l.StartsWith("Gizmo")));
    }
}

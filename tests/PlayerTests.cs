/*
 * Drives the player in the "game2020" scene through Play's key commands and checks the results by
 * reading the rigidbody velocity, the last tk2d clip name in the engine log, counts of logged
 * sound lines and the ProCamera2D target list. Each test loads the scene fresh, so no state
 * carries from one test to the next. The helpers build on each other: WithScissors stands at 3
 * before going to x, Pick holds K and then waits past the pickup pause, and Until repeats a
 * command until a condition holds. Times add up in 0.02 s steps, since one held step or one "wait
 * 0.02" is one step.
 */
using System;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using Xunit;

/// <summary>
/// The player in "game2020", driven by keys as a player does.
/// </summary>
public class PlayerTests
{
    static GameController Game => GameController.Instance;
    static PlayerController Player => Game.player;
    static Vector2 Velocity => Player.GetComponent<Rigidbody2D>().velocity;
    static GameObject Interact => Game.interactButton.gameObject;
    /// <summary>
    /// Takes the last log line with the "tk2d Player: " prefix and drops its 13 characters, which
    /// is exactly that prefix, leaving only the clip name; Last throws if no such line has been
    /// logged yet.
    /// </summary>
    static string Clip => Engine.Log.Last(l => l.StartsWith("tk2d Player: ")).Substring(13);

    static void Load()
    {
        Play.Load("game2020");
        Play.Run("wait 0.1");
    }

    /// <summary>Picks up the first scissors, then stands at x.</summary>
    static void WithScissors(float x)
    {
        // The two StandAt calls each wait 0.1 s, so the scissors at 3 are taken before the player
        // moves to x.
        Play.Load("game2020");
        Play.StandAt(3);
        Play.StandAt(x);
    }

    /// <summary>Stands at x and holds the interact button, then waits out the pickup show.</summary>
    static void Pick(float x)
    {
        Play.StandAt(x);
        // The 1.1 s wait outlasts the pause that a pickup starts; PickItem shows that this pause
        // is over after 1 s.
        Play.Run("hold K 3", "wait 1.1");
    }

    /// <summary>Runs the command until the condition holds, at most 300 times.</summary>
    static void Until(string command, Func<bool> done)
    {
        // The loop stops as soon as the condition holds. The final assert makes the test fail if
        // 300 runs go by without it.
        for (int i = 0; i < 300 && !done(); i++)
        {
            Play.Run(command);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Matches by transform, because CameraTargets holds target entries rather than the GameObjects
    /// themselves.
    /// </summary>
    static bool Targeted(GameObject go) => ProCamera2D.Instance.CameraTargets.Any(t => t.TargetTransform == go.transform);

    [Fact]
    public void WalkAndJump()
    {
        Load();
        int sounds = Play.Count("Sound: clipWalk");
        Play.Run("hold D 20");
        Assert.Equal(new Vector2(5, 0), Velocity);
        Assert.Equal("Walk", Clip);
        // 20 held steps at 5 per second log exactly two more walk sounds.
        Assert.Equal(sounds + 2, Play.Count("Sound: clipWalk"));
        Play.Run("hold LeftArrow 2");
        Assert.Equal(-5, Velocity.x);
        Assert.True(Player.GetComponent<tk2dSprite>().FlipX);
        // Unlike the zero-friction floor at 23, the speed here drops to 0 two steps after the key
        // is released.
        Play.Run("wait 0.04");
        Assert.Equal(0, Velocity.x);
        Assert.Equal("Idle", Clip);

        sounds = Play.Count("Sound: clipWalk");
        Play.Run("hold Space 1", "wait 0.02");
        // One held step plus one 0.02 s wait make 0.04 s, so the jump speed 12 loses 2 × 9.81 ×
        // 0.04 = 0.7848 and leaves 11.2152.
        Assert.Equal(12 - 2 * 9.81f * 0.04f, Velocity.y, 3);
        Assert.Equal("Jump", Clip);
        Play.Run("wait 1.5");
        Assert.Equal(1, Player.transform.position.y, 2);
        // Landing logs one walk sound.
        Assert.Equal(sounds + 1, Play.Count("Sound: clipWalk"));

        // The zero-friction floor keeps the speed once the key is released.
        Play.StandAt(23);
        Play.Run("hold D 5", "wait 0.1");
        Assert.Equal(5, Velocity.x);
    }

    [Fact]
    public void BallJump()
    {
        Load();
        Player.transform.position = new Vector3(31, 4, 0);
        Play.Run("wait 0.04");
        // The check runs right after the step that sets the jump speed, so the velocity equals
        // ballJumpSpeed exactly and has lost no gravity yet.
        Until("hold Space 1", () => Velocity.y > 0);
        Assert.Equal(Player.ballJumpSpeed, Velocity.y);

        // Landing with Space up, then pressing it on the next step, is inside the 0.2 s window.
        Until("wait 0.02", () => Velocity.y == 0 && Player.transform.position.y < 3);
        Play.Run("hold Space 1");
        // One held step is 0.02 s, so the speed is ballJumpSpeed − 0.3924.
        Assert.Equal(Player.ballJumpSpeed - 2 * 9.81f * 0.02f, Velocity.y, 3);
    }

    [Fact]
    public void Slide()
    {
        // The slide cuts short an Attack begun on the way.
        WithScissors(34);
        Play.Run("hold D 10", "hold D+J 10", "wait 0.3");
        // Only one cut sound is logged, so the J presses during the slide start one Attack.
        Assert.Equal(1, Play.Count("Sound: clipCut"));
        Assert.Equal("Slide", Clip);
        Assert.Equal(5, Velocity.x);
        Play.Run("hold A 5");
        // Holding A during the slide does not change its speed.
        Assert.Equal(5, Velocity.x);
        Until("wait 0.02", () => Clip == "Idle");
        // The slide that began near 34 comes to rest between 40.5 and 41.
        Assert.InRange(Player.transform.position.x, 40.5f, 41);
        Assert.True(Play.Logged("Touch Out Slide"));
        Play.Run("wait 0.02");
        Assert.Equal(0, Velocity.x);
        Play.Run("hold J 1");
        Assert.Equal("Attack", Clip);
    }

    [Fact]
    public void ScissorsPickupAndUpgrade()
    {
        Load();
        Assert.False(Player.cut.activeSelf);
        // Walking right from the start reaches the first scissors; the scissors object is hidden
        // until then.
        Until("hold D 1", () => Player.cutLevel == 1);
        Assert.True(Player.cut.activeSelf);
        Assert.Null(Play.Find("CutTool1"));
        Assert.Equal(1, Play.Count("Sound: clipUpgrade"));
        Play.Run("wait 0.7");
        // The pickup effect enlarges the scissors and then returns them to scale 1 about 1.2 s
        // after pickup.
        Assert.InRange(Player.cut.transform.localScale.x, 1.5f, 1.6f);
        Play.Run("wait 0.5");
        Assert.Equal(1, Player.cut.transform.localScale.x, 3);

        // Past maxLevel a pickup still raises the level, without the effect.
        Player.maxLevel = 1;
        Play.StandAt(19);
        Play.Run("hold Space 1", "wait 1.5");
        Assert.Equal(2, Player.cutLevel);
        Assert.Null(Play.Find("CutTool2"));
        Assert.Equal(1, Play.Count("Sound: clipUpgrade"));
        Assert.Equal(1, Player.cut.transform.localScale.x, 3);
    }

    [Fact]
    public void CutPaperThrough()
    {
        WithScissors(15);
        // Two J presses 0.1 s apart log one cut sound, and the first cut splits PaperPlain into
        // two clone pieces.
        Play.Run("hold J 1", "wait 0.1", "hold J 1");
        Assert.Equal(1, Play.Count("Sound: clipCut"));
        Assert.True(Play.Logged("tk2d Scissors: Cut"));
        Assert.Equal("Attack", Clip);
        Assert.True(Play.Find<Paper>("PaperPlain").HasBeenCut);
        var pieces = Engine.Objects.Where(o => o.name == "Paper(Clone)").ToList();
        Assert.Equal(2, pieces.Count);

        Play.Run("wait 0.3", "hold J 1", "wait 0.02");
        Assert.Equal(2, Play.Count("Sound: clipCut"));
        Assert.Null(Play.Find("PaperPlain"));
        Play.Run("wait 6");
        // NotNull only checks the reference. The next check uses Unity's == null, which is true
        // for a destroyed object, so it proves the upper piece was destroyed while the lower one
        // rests at 0.75.
        Assert.NotNull(pieces[0]);
        Assert.Equal(0.75f, pieces[0].transform.position.y, 3);
        Assert.True(pieces[1] == null);
        Play.NoErrors();
    }

    [Fact]
    public void PickItem()
    {
        Load();
        Play.StandAt(44);
        Assert.False(Interact.activeSelf);
        Play.StandAt(48);
        Assert.True(Interact.activeSelf);
        // The button shows the sprite that the nearby ItemCar supplies.
        Assert.Same(Play.Find<ItemPick>("ItemCar").interactButtonSprite, Game.interactButton.button.IdleSprite);
        Play.Run("hold K 1");
        Assert.True(Player.HasItem(ItemPick.ItemType.Car));
        Assert.True(Play.Find("HeldCar").activeSelf);
        Assert.True(Play.Logged("Animator PickShow: Car"));
        Assert.True(Play.Logged("Sound: clipInteractable"));
        // The pickup pauses the game and hides the button until the 1 s show ends.
        Assert.True(Game.IsPause);
        Assert.False(Interact.activeSelf);
        Play.Run("wait 1");
        Assert.False(Game.IsPause);
        Assert.Null(Play.Find("ItemCar"));

        Play.StandAt(52);
        Assert.True(Interact.activeSelf);
        Play.StandAt(50);
        Assert.False(Interact.activeSelf);
    }

    [Fact]
    public void KeyDoor()
    {
        Load();
        Play.StandAt(54);
        Play.Run("hold D 30");
        // With no key, the door stops the player at 55.
        Assert.Equal(55, Player.transform.position.x, 2);
        Pick(52);
        Assert.True(Player.HasItem(ItemPick.ItemType.Key));
        Play.Run("hold D 60");
        Assert.True(Player.transform.position.x > 57);
        // Walking through with the key uses it up, hides the held key and turns off the door's
        // collider; the door then grows to scale 2 and fades to alpha 0.
        Assert.False(Player.HasItem(ItemPick.ItemType.Key));
        Assert.False(Play.Find("HeldKey").activeSelf);
        var door = Play.Find("KeyDoor");
        Assert.False(door.GetComponent<Collider2D>().enabled);
        Play.Run("wait 1");
        Assert.Equal(Vector3.one * 2, door.transform.localScale);
        Assert.Equal(0, door.GetComponent<SpriteRenderer>().color.a);
    }

    [Fact]
    public void UseCar()
    {
        Load();
        Pick(48);
        Play.StandAt(62);
        Assert.True(Interact.activeSelf);
        Play.Run("hold K 3");
        var car = Play.Find("Car(Clone)");
        // The car is spawned where the player stands, and the camera follows it during a pause.
        Assert.Equal(62, car.transform.position.x, 2);
        Assert.True(Play.Logged("Sound: clipCar"));
        Assert.True(Targeted(car));
        Assert.True(Game.IsPause);
        Assert.False(Player.HasItem(ItemPick.ItemType.Car));
        Play.Run("wait 1");
        Assert.Equal(2, Camera.main.orthographicSize, 3);
        Assert.False(Game.IsPause);
        Assert.InRange(car.GetComponent<Rigidbody2D>().velocity.x, 9.5f, 10);

        // Waits until the camera stops following the car; by then the car has almost stopped, and
        // 1 s later the zoom is back to 6.
        Until("wait 0.02", () => !Targeted(car));
        Assert.InRange(car.GetComponent<Rigidbody2D>().velocity.x, 0, 0.1f);
        Play.Run("wait 1");
        Assert.Equal(6, Camera.main.orthographicSize, 3);
    }

    [Fact]
    public void ThrowBallTurnsOnLight()
    {
        WithScissors(43.5f);
        // The cut at 43.5 comes before the ball pickup there.
        Play.Run("hold J 1", "wait 0.1");
        Pick(43.5f);
        Assert.True(Player.HasItem(ItemPick.ItemType.Ball));
        Play.StandAt(70);
        Play.Run("hold K 3");
        var held = Play.Find("HeldBall");
        Assert.Equal("GetItem", Clip);
        Assert.True(Targeted(held));
        Play.Run("wait 1");
        var ball = Play.Find("ThrownBall(Clone)");
        // The thrown ball starts at (6, 7.5–8), and the camera frames both the ball and
        // BallTarget.
        Assert.Equal(6, ball.GetComponent<Rigidbody2D>().velocity.x);
        Assert.InRange(ball.GetComponent<Rigidbody2D>().velocity.y, 7.5f, 8);
        Assert.True(Play.Logged("Sound: clipThrow"));
        Assert.Equal("Throw", Clip);
        Assert.False(held.activeSelf);
        Assert.False(Targeted(held));
        Assert.True(Targeted(ball) && Targeted(Play.Find("BallTarget")));

        Until("wait 0.02", () => Game.littleBallOk);
        // The light turns on while the ball is falling.
        Assert.True(ball.GetComponent<Rigidbody2D>().velocity.y < 0);
        Assert.True(Play.Logged("Animator Switch: on"));
        Assert.True(Play.Logged("Sound: clipLightOn"));
        Assert.False(Targeted(ball) || Targeted(Play.Find("BallTarget")));
        Assert.False(Play.Find("Dark2").GetComponent<Animator>().enabled);
        // The Black fade comes between 0.48 and 1 s after the light turns on.
        Play.Run("wait 0.48");
        Assert.False(Play.Logged("Animator Black: fade"));
        Play.Run("wait 0.52");
        Assert.True(Play.Logged("Animator Black: fade"));
        Assert.Equal(0, Play.Find<SpriteRenderer>("Dark1").color.a);
    }
}

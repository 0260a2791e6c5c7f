/*
 * Builds the game2020 scene in code. Build creates the GameController and gives every Clips field
 * a sound, then builds the player, the cameras, the level, the UI, the camera rooms and the extras
 * in that order, storing each object in the controller's fields. BuildResources must run before
 * any paper is built, because it creates the shared material that PaperObject assigns. Helpers
 * such as Box, Floor, NewPaper, Coin and Item turn a name, a centre and a size into collider-based
 * objects along a level that runs in x with the floor's top at y = 0.
 */
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using InControl;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Timeline;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The "game2020" scene: one level along x with the floor's top at y = 0, and the prefabs under
/// Resources. Art is blank placeholders; every sound is named after its field in Clips.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Shared by every paper; PaperObject reads it, so it stays null until BuildResources has run.
    /// </summary>
    static Material paperMaterial;

    /// <summary>The prefabs that the scripts load from Resources.</summary>
    public static void BuildResources()
    {
        paperMaterial = new Material(Shader.Find("Sprites/Default"));
        // The Paper prefab is a 1 by 1 paper at the origin with no sprite, since it uses
        // PaperObject and not NewPaper.
        Engine.Prefab("Prefabs/Paper", () => PaperObject("Paper", 0, 0, 1, 1, null));
        Engine.Prefab("Prefabs/CutParticle", () => Go("CutParticle", null, 0, 0, typeof(ParticleSystem)));
        Engine.Prefab("Prefabs/ObjAudioSource", () => Go("ObjAudioSource", null, 0, 0, typeof(AudioSource)));
    }

    public static void Build()
    {
        var game = Add<GameController>("GameController");
        game.clips = new Clips();
        // Each public field of Clips gets a clip named after the field, so a new field gets its
        // sound with no other change.
        foreach (var field in typeof(Clips).GetFields())
        {
            field.SetValue(game.clips, Sound(field.Name));
        }
        game.sfxSource = Add<AudioSource>("Sfx");
        game.bgmSource = Add<AudioSource>("Bgm");
        game.bgmSource.clip = Sound("bgmMain");
        game.volumeMoneyStage = 0.6f;
        game.MoneyTime = 60f;

        // The order matters: Cameras targets the player's transform, Ui parents the ending under
        // Camera.main, which needs the tag Cameras sets, Rooms adds to the camera object, and
        // Extras follows the player.
        game.player = Player();
        var camera = Cameras(game.player.transform);
        Level(game);
        Ui(game);
        Rooms(game, camera);
        Extras(game);
    }

    static PlayerController Player()
    {
        // A centre at y = 1 and a collider 2 high put the player's feet on the floor's top at y =
        // 0.
        var go = Go("Player", null, 0, 1);
        go.layer = LayerMask.NameToLayer("Player");
        var body = go.AddComponent<Rigidbody2D>();
        body.gravityScale = 2;
        go.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        go.AddComponent<tk2dSprite>();
        // At 10 fps, the four-frame Walk loop lasts 0.4 s, with "Step" on frames 1 and 3.
        go.AddComponent<tk2dSpriteAnimator>().Library = new tk2dSpriteAnimation
        {
            clips = new[]
            {
                Clip("Idle", 1, Loop), Clip("Walk", 4, Loop, 1, 3), Clip("Jump", 1, Loop), Clip("Attack", 3, Once),
                Clip("GetItem", 3, Once), Clip("Throw", 3, Once), Clip("Slide", 1, Loop),
            },
        };
        var player = go.AddComponent<PlayerController>();
        player.runSpeed = 5;
        player.jumpSpeed = 12;
        player.ballJumpSpeed = 18;
        // Offsets are from the player's centre: FootPoint at -1 is the collider's bottom and
        // NearFootPoint is 0.2 above it.
        player.cutPoint = Go("CutPoint", go.transform, 0.8f, 0.5f).transform;
        player.footPoint = Go("FootPoint", go.transform, 0, -1).transform;
        player.nearFootPoint = Go("NearFootPoint", go.transform, 0, -0.8f).transform;
        player.cut = Go("Scissors", go.transform, 0.6f, 0.3f);
        player.cutAnimator = player.cut.AddComponent<tk2dSpriteAnimator>();
        player.cutAnimator.Library = new tk2dSpriteAnimation { clips = new[] { Clip("Cut", 3, Once), Clip("CutIdle", 1, Loop) } };
        player.itemGos = new List<PlayerController.ItemGo>();
        // One held object per item type, 1.5 above the centre, which is 0.5 above the head.
        foreach (var type in new[] { ItemPick.ItemType.Ball, ItemPick.ItemType.Car, ItemPick.ItemType.Key })
        {
            player.itemGos.Add(new PlayerController.ItemGo { type = type, go = Go("Held" + type, go.transform, 0, 1.5f) });
        }
        return player;
    }

    const tk2dSpriteAnimationClip.WrapMode Loop = tk2dSpriteAnimationClip.WrapMode.Loop;
    const tk2dSpriteAnimationClip.WrapMode Once = tk2dSpriteAnimationClip.WrapMode.Once;

    /// <summary>A clip at 10 fps; the listed frames carry the "Step" event.</summary>
    static tk2dSpriteAnimationClip Clip(string name, int frames, tk2dSpriteAnimationClip.WrapMode mode, params int[] steps)
    {
        var clip = new tk2dSpriteAnimationClip { name = name, fps = 10, wrapMode = mode, frames = new tk2dSpriteAnimationFrame[frames] };
        for (int i = 0; i < frames; i++)
        {
            // Frame i gets "Step" only if i is in steps; Clip("Walk", 4, Loop, 1, 3) gives "",
            // "Step", "", "Step". Steps at or past frames are ignored.
            clip.frames[i] = new tk2dSpriteAnimationFrame { eventInfo = System.Array.IndexOf(steps, i) >= 0 ? "Step" : "" };
        }
        return clip;
    }

    static ProCamera2D Cameras(Transform player)
    {
        // Size 6 shows 12 units in height, centred at y = 1.
        var camera = NewCamera("Main Camera", 0, 1, 6);
        camera.gameObject.tag = "MainCamera";
        var pro = camera.gameObject.AddComponent<ProCamera2D>();
        pro.CameraTargets.Add(new CameraTarget { TargetTransform = player });
        var blur = camera.gameObject.AddComponent<CameraRadiusBlurReal>();
        blur.material = new Material(Shader.Find("RadiusBlur")) { name = "RadiusBlur" };
        blur.times = 2;

        // This camera is untagged, so Camera.main stays the first one.
        var touchCamera = NewCamera("TouchCamera", 0, 0, 5);
        touchCamera.gameObject.AddComponent<TouchManager>().touchCamera = touchCamera;
        return pro;
    }

    static GameObject Box(string name, float x, float y, float w, float h, string layer = null, bool trigger = false)
    {
        // x, y is the collider's centre; a null layer keeps the object's default layer.
        var go = Go(name, null, x, y);
        if (layer != null)
        {
            go.layer = LayerMask.NameToLayer(layer);
        }
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// Centred between x0 and x1 and 1 thick around y = -0.5, so the top is at y = 0; Floor("Ice",
    /// 22, 26) is centred at x = 24 and is 4 wide.
    /// </summary>
    static GameObject Floor(string name, float x0, float x1) => Box(name, (x0 + x1) / 2, -0.5f, x1 - x0, 1, "Floor");

    static Rigidbody2D Body(GameObject go, RigidbodyType2D type)
    {
        var body = go.AddComponent<Rigidbody2D>();
        body.bodyType = type;
        return body;
    }

    static GameObject PaperObject(string name, float x, float y, float w, float h, Transform parent)
    {
        var go = Go(name, parent, x, y);
        var paper = go.AddComponent<Paper>();
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = paperMaterial;
        go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        // A static body keeps papers in place; the collider matches paper.size.
        Body(go, RigidbodyType2D.Static);
        go.AddComponent<SortingGroup>();
        paper.size = new Vector3(w, h, 0);
        return go;
    }

    static Paper NewPaper(string name, float x, float y, float w, float h, Transform parent = null)
    {
        var paper = PaperObject(name, x, y, w, h, parent).GetComponent<Paper>();
        // 100 pixels per unit: a 2 by 1.7 paper gets a 200 by 170 sprite, and the int cast
        // truncates any fraction.
        paper.sprite = BlankSprite(name, (int)(w * 100), (int)(h * 100));
        return paper;
    }

    static GameObject Coin(string name, Transform parent, float x)
    {
        // SetParent with true keeps the world position, so x is a world x and not an offset in the
        // group.
        var coin = Box(name, x, 1, 0.6f, 0.6f, null, true);
        coin.transform.SetParent(parent, true);
        coin.AddComponent<Animator>().AddState("moneyGot", 0.5f, "OnAnimationGotEnd");
        coin.AddComponent<Money>();
        return coin;
    }

    static ItemPick Item(ItemPick.ItemType type, float x)
    {
        // A trigger that the player passes through, on a kinematic body.
        var go = Box("Item" + type, x, 1, 1, 1, null, true);
        Body(go, RigidbodyType2D.Kinematic);
        var item = go.AddComponent<ItemPick>();
        item.itemType = type;
        item.interactButtonSprite = BlankSprite("Item" + type);
        return item;
    }

    static Animator Animated(string name, float x, float y, params string[] states)
    {
        var animator = Add<Animator>(name, null, x, y);
        foreach (var state in states)
        {
            animator.AddState(state);
        }
        return animator;
    }

    static void Level(GameController game)
    {
        // The floors after this abut with no gaps, from x -5 to 160, between walls at -3.5 and
        // 160.5.
        Box("WallLeft", -3.5f, 10, 1, 20);
        Box("WallRight", 160.5f, 10, 1, 20);
        Floor("Floor", -5, 22);
        // Only the Ice stretch has zero friction.
        Floor("Ice", 22, 26).GetComponent<Collider2D>().sharedMaterial = new PhysicsMaterial2D("Ice") { friction = 0 };
        Floor("Floor2", 26, 36);
        Floor("Slide", 36, 40).AddComponent<SlideController>();
        Floor("Floor3", 40, 160);

        // Scissors, then papers to cut from the floor.
        Box("CutTool1", 3, 1, 1, 1, null, true).AddComponent<CutToolTrigger>();
        // Height 1.7 centred at 0.85 puts the paper's bottom on the floor; the 4-high papers
        // centred at 2 do the same.
        NewPaper("PaperLow", 8, 0.85f, 2, 1.7f);
        NewPaper("PaperPlain", 16, 2, 1, 4);
        // The second scissors hangs at y = 3.5, just before PaperHigh, which is set to cutLevel 2.
        Box("CutTool2", 19, 3.5f, 1, 1, null, true).AddComponent<CutToolTrigger>();
        NewPaper("PaperHigh", 21, 2, 1, 4).cutLevel = 2;

        // A ball to jump on.
        var ball = Box("Ball", 31, 0.5f, 1, 1, "Ball");
        // A kinematic body is not moved by gravity or by forces, so the ball stays on the floor.
        Body(ball, RigidbodyType2D.Kinematic);
        ball.AddComponent<BallController>();

        // The Ball pickup behind a Mask paper, then the Car and the Key.
        var mask = NewPaper("MaskPaper", 44, 1.5f, 2, 3);
        mask.gameObject.layer = LayerMask.NameToLayer("Mask");
        mask.GetComponent<Collider2D>().isTrigger = true;
        Item(ItemPick.ItemType.Ball, 44);
        Item(ItemPick.ItemType.Car, 48);
        Item(ItemPick.ItemType.Key, 52);
        Box("KeyDoor", 56, 2, 1, 4).AddComponent<KeyDoor>().gameObject.AddComponent<SpriteRenderer>();

        CarSpot();
        BallSpot();
        NewPaper("PaperNeedBall", 78, 2, 1, 4).needBall = true;
        NewPaper("PaperJoint", 84, 2, 2, 4).useJoint = true;
        Puzzle(game);
        LampPaper();

        // The door region, the door, the inner coins, the boss and the window.
        var region = Box("DoorRegion", 100, 1, 2, 2, null, true).AddComponent<RegionTrigger>();
        region.once = true;
        game.openDoorTrigger = region;
        game.door = Box("Door", 103, 2, 1, 4).AddComponent<WindowOut>();
        game.door.gameObject.AddComponent<Animator>().AddState("opening", 0.5f, "OnAnimationOpenEnding");
        // The inner coins lie between the door at 103 and the boss at 116; the window coins lie
        // past the window at 124.
        game.moneyGroup2 = Go("InnerCoins");
        Coin("InnerCoin1", game.moneyGroup2.transform, 106);
        Coin("InnerCoin2", game.moneyGroup2.transform, 108);
        Coin("InnerCoin3", game.moneyGroup2.transform, 110);
        game.boss = NewPaper("Boss", 116, 3, 2, 6);
        game.windowOut = Box("Window", 124, 3, 1, 6).AddComponent<WindowOut>();
        game.windowOut.gameObject.AddComponent<Animator>().AddState("opening", 1f, "OnAnimationOpenEnding");
        game.moneyGroup1 = Go("WindowCoins");
        Coin("WindowCoin1", game.moneyGroup1.transform, 130);
        Coin("WindowCoin2", game.moneyGroup1.transform, 134);
        Coin("WindowCoin3", game.moneyGroup1.transform, 138);
        game.winTrigger = Box("WinArea", 145, 1, 2, 2, null, true).AddComponent<WinTrigger>();
    }

    /// <summary>The car spot; the car drives right and slows down by drag.</summary>
    static void CarSpot()
    {
        var spot = Box("CarSpot", 62, 1, 2, 2, null, true).AddComponent<CarPlayTrigger>();
        spot.speed = 10;
        // CarPos is 3 above the spot, at world (62, 4).
        spot.pos = Go("CarPos", spot.transform, 0, 3).transform;
        spot.ballAnimator = Animated("ShelfBall", 64, 3, "empty");
        spot.interactButtonSprite = BlankSprite("CarButton");
        // The car prefab has no Resources path; the factory's object goes straight into the spot.
        spot.carPrefab = Engine.Prefab(null, () =>
        {
            var car = Box("Car", 0, 0, 1, 0.6f);
            // Drag 1 slows the dynamic car after it starts.
            Body(car, RigidbodyType2D.Dynamic).drag = 1;
            car.AddComponent<HitPlaySfx>().layer = "Floor";
            return car;
        });
    }

    /// <summary>The ball spot, its target, the dark sprites, the switch and the black overlay.</summary>
    static void BallSpot()
    {
        var spot = Box("BallSpot", 70, 1, 2, 2, null, true).AddComponent<BallPlayTrigger>();
        spot.speed = 8;
        spot.time = 1;
        // BallPos is 2 above the spot, at world (70, 3); the target at (76, 6) shares the switch's
        // position, with the dark sprites at 74 and 78 on either side of it.
        spot.pos = Go("BallPos", spot.transform, 0, 2).transform;
        spot.targetPos = Go("BallTarget", null, 76, 6).transform;
        spot.interactButtonSprite = BlankSprite("BallButton");
        var dark1 = Add<SpriteRenderer>("Dark1", null, 74, 5);
        var dark2 = Add<SpriteRenderer>("Dark2", null, 78, 5);
        dark2.gameObject.AddComponent<Animator>();
        spot.fadeTexture = new[] { dark1, dark2 };
        spot.switchAnimator = Animated("Switch", 76, 6, "on");
        spot.switchAni = "on";
        spot.blackAnimator = Animated("Black", 76, 0, "fade");
        spot.blackAni = "fade";
        // The thrown ball is stored in the field named carPrefab.
        spot.carPrefab = Engine.Prefab(null, () =>
        {
            var thrown = Box("ThrownBall", 0, 0, 0.5f, 0.5f);
            Body(thrown, RigidbodyType2D.Dynamic);
            return thrown;
        });
    }

    /// <summary>A puzzle that resets from its own prefab when the player leaves room 1 or enters room 2.</summary>
    static void Puzzle(GameController game)
    {
        var prefab = Engine.Prefab(null, () =>
        {
            var root = Go("Puzzle");
            var reset = root.AddComponent<ResetObjects>();
            // Built at the origin: PuzzleA at x = 0 and PuzzleB at 3, both under the root; only
            // PuzzleA is in checkCuts.
            reset.checkCuts.Add(NewPaper("PuzzleA", 0, 2, 1, 4, root.transform));
            NewPaper("PuzzleB", 3, 1, 1, 2, root.transform);
            return root;
        });
        // The copy is moved to x = 88, so PuzzleA is at world 88 and PuzzleB at 91; the prefab is
        // kept on it so it can be rebuilt.
        var puzzle = Object.Instantiate(prefab).GetComponent<ResetObjects>();
        puzzle.transform.position = new Vector3(88, 0, 0);
        puzzle.prefab = prefab;
        // x = 88 lies in the Middle room's rect, 50 to 98, which Rooms adds second.
        game.resetRooms = new List<ResetObjectsRoom>
        {
            new ResetObjectsRoom { obj = puzzle, rooms = new List<int> { 1 }, forceEnterRooms = new List<int> { 2 } },
        };
    }

    /// <summary>A hanging paper holds a lamp above a light that breaks.</summary>
    static void LampPaper()
    {
        // The paper is 5 high centred at 3.5, so it spans y 1 to 6, and the lamp at 4.5 hangs
        // inside it.
        var paper = NewPaper("LampPaper", 94, 3.5f, 1, 5);
        var lamp = Box("Lamp", 94, 4.5f, 0.6f, 0.6f, "Light");
        // With true, the lamp keeps its world position and then moves with the paper.
        lamp.transform.SetParent(paper.transform, true);
        Body(lamp, RigidbodyType2D.Static);
        lamp.AddComponent<HitPlaySfx>();
        paper.dropGo = lamp;
        var broken = Go("BrokenLight", null, 94, 0.25f);
        // The broken light starts inactive and is handed to the LightBreak below the lamp.
        broken.SetActive(false);
        Box("Light", 94, 0.5f, 1, 1).AddComponent<LightBreak>().show = broken;
    }

    static void Ui(GameController game)
    {
        var canvas = Add<Canvas>("Canvas").transform;
        canvas.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        game.moneyUIGo = Go("MoneyUI", canvas);
        game.moneyUIGo.AddComponent<Animator>().AddState("Jump");
        game.moneyText = NewText("MoneyText", game.moneyUIGo.transform);
        game.uiMsgAnimator = Add<Animator>("Msg", canvas);
        game.uiMsgAnimator.gameObject.SetActive(false);
        game.uiMsgText = NewText("MsgText", game.uiMsgAnimator.transform);
        game.uiTimeText = NewText("TimeText", canvas);
        game.buttonSkipToWin = NewButton("Skip", canvas, game.Skip);
        game.realWinShow = Go("RealWin", canvas);
        game.winTimeText = NewText("WinTimeText", game.realWinShow.transform);
        game.fadeUI = Add<Image>("Fade", canvas);
        // The fade image starts fully transparent.
        game.fadeUI.color = Color.clear;
        game.exitButton = NewButton("Exit", canvas, game.OnClickRestart);

        game.interactButtonDefaultSprite = BlankSprite("Interact");
        game.interactButton = Add<TouchButtonControl>("InteractButton", canvas);
        game.interactButton.gameObject.AddComponent<TouchButtonAnimation>();

        game.pickShow = Add<PickShow>("PickShow", canvas);
        var show = game.pickShow.gameObject.AddComponent<Animator>();
        show.AddState("Ball", 1f, "OnAnimationEnding");
        show.AddState("Car", 1f, "OnAnimationEnding");

        // The ending sits in the middle of the main camera's view, where its effects spawn.
        game.ending = Add<EndingControl>("Ending", Camera.main.transform);
        game.ending.transform.localPosition = new Vector3(0, 0, 10);
        game.ending.gameObject.AddComponent<Animator>().AddState("end");
        game.ending.effectPrefab = Engine.Prefab(null, () =>
        {
            var effect = Go("Firework", null, 0, 0, typeof(ParticleSystem));
            effect.AddComponent<AutoDestroy>().time = 1.5f;
            return effect;
        });
        game.floatParticle = Add<ParticleSystem>("FloatParticle");
        game.floatParticle.gameObject.SetActive(false);

        var stick = Add<VirtualJoystick>("Joystick", canvas);
        // StickBg has no parent, so it sits at world (200, 200) and not on the canvas.
        stick.stickBg = Add<Image>("StickBg", null, 200, 200);
        stick.stickFg = Add<Image>("StickFg", stick.stickBg.transform);
        stick.cutButton = Add<Image>("CutButton", canvas);
        stick.jumpButton = Add<Image>("JumpButton", canvas);
        Add<InputController>("InputController");
    }

    /// <summary>Rooms along the level; the room events reach the game and the room log.</summary>
    static void Rooms(GameController game, ProCamera2D camera)
    {
        var rooms = camera.gameObject.AddComponent<ProCamera2DRooms>();
        // Every room starts at y = -10 and is 40 high; the x spans abut: -5–50, 50–98, 98–120,
        // 120–128 and 128–161. The door at 103 is in Inner, the window at 124 in Window and the
        // win area at 145 in Last.
        rooms.Rooms.Add(new Room("Start", new Rect(-5, -10, 55, 40)));
        rooms.Rooms.Add(new Room("Middle", new Rect(50, -10, 48, 40)));
        rooms.Rooms.Add(new Room("Inner", new Rect(98, -10, 22, 40)));
        rooms.Rooms.Add(new Room("Window", new Rect(120, -10, 8, 40)));
        rooms.Rooms.Add(new Room("Last", new Rect(128, -10, 33, 40)));
        var log = Add<RoomsEventsExample>("RoomsEvents");
        // Both the game and the log hear a started transition; only the log hears a finished one.
        rooms.OnStartedTransition.AddListener(game.OnRoomChange);
        rooms.OnStartedTransition.AddListener(log.StartedRoomTransition);
        rooms.OnFinishedTransition.AddListener(log.FinishedRoomTransition);
    }

    /// <summary>The timeline, ambient sound and animation, the background, a sparkle and the patrol points.</summary>
    static void Extras(GameController game)
    {
        var marker = Go("TimelineTarget", null, 10, 5).transform;
        var timeline = new TimelineAsset { name = "Intro" };
        var track = timeline.CreateTrack<PC2DAddOrRemoveCameraTargetTrack>();
        // One track with two 1-second clips: the marker is added as a camera target at 1 s and
        // removed at 3 s.
        foreach (var (action, start) in new[] { (PC2DAddOrRemoveCameraTarget.AddCameraTarget, 1.0), (PC2DAddOrRemoveCameraTarget.RemoveCameraTarget, 3.0) })
        {
            var clip = new PC2DAddOrRemoveCameraTargetClip { cameraTarget = new ExposedReference<Transform> { exposedName = "marker" } };
            clip.template.action = action;
            track.CreateClip(clip, start, 1);
        }
        var director = Add<PlayableDirector>("Director");
        director.playableAsset = timeline;
        // The name must match the clips' exposedName, "marker".
        director.SetReferenceValue("marker", marker);

        var birds = Add<RandomPlaySfx>("Birds", null, 30, 4);
        birds.clip = Sound("ambientBirds");
        var wind = Add<RandomPlaySfx>("Wind", null, 60, 4);
        wind.clip = Sound("ambientWind");
        wind.useGlobalAudio = true;
        var blink = Animated("Blinker", 40, 6, "blink").gameObject.AddComponent<RandomPlayAnimation>();
        blink.ani = "blink";

        var bg = Add<BgController>("Background");
        // Three tiles, all at the background's own origin.
        bg.bgs = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            bg.bgs[i] = Go("Tile" + i, bg.transform).transform;
        }
        var sparkle = Add<AutoDestroy>("Sparkle", null, 0, 2);
        sparkle.time = 3;
        sparkle.follow = game.player.transform;

        // Named "Waypoint20" and "Waypoint40", since a whole float prints with no decimals.
        foreach (var x in new[] { 20f, 40f })
        {
            Add<PatrolWaypoint>("Waypoint" + x, null, x, 3).gameObject.AddComponent<GizmoCircle>();
        }
    }
}

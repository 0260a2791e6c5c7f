using System;
using System.Globalization;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: it does the engine's part. It sets up the project, loads "Start", then reads one
/// command a line from standard input, runs frames and prints a status line after each.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Project.Setup();
        Engine.LoadScene("Start");
        // The player shows a frame before any input can come.
        Engine.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Split('#')[0].Trim();
            if (line.Length > 0)
            {
                Commands.Execute(line);
                Engine.Print(Commands.Status());
            }
        }
    }
}

/// <summary>
/// The project settings, the scenes and the prefabs under Resources.
/// </summary>
public static class Project
{
    public static void Setup()
    {
        Engine.Reset();
        Engine.Layers["Player"] = 8;
        Engine.Layers["Floor"] = 9;
        Engine.Layers["Ball"] = 10;
        Engine.Layers["Light"] = 11;
        Engine.Layers["Mask"] = 12;
        Engine.Buttons["Restart"] = new[] { KeyCode.R };
        Engine.Buttons["Jump"] = new[] { KeyCode.Space };
        Engine.RegisterScene("Start", StartScene.Build);
        Engine.RegisterScene("game2020", GameScene.Build);
        GameScene.BuildResources();
    }
}

/// <summary>
/// The example's command language (see README.md).
/// </summary>
public static class Commands
{
    public static void Execute(string line)
    {
        var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frame = Engine.Frame;
        try
        {
            switch (parts[0])
            {
                case "hold":
                    Hold(parts[1].Split('+').Select(k => Enum.Parse<KeyCode>(k)).ToArray(), int.Parse(parts[2]));
                    break;
                case "wait":
                    Engine.Run(float.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    Click(parts[1]);
                    break;
                case "touch":
                    Touch(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), int.Parse(parts[3]));
                    break;
                case "gizmos":
                    Engine.DrawGizmos();
                    break;
                default:
                    Engine.Print("Error: unknown command " + line);
                    break;
            }
        }
        catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
        {
            Engine.Print("Error: bad command " + line);
        }
        // A scene loaded at the end of the command's last frame shows its first frame before the next command.
        if (Engine.Frame > frame && Time.timeSinceLevelLoad == 0)
        {
            Engine.Step();
        }
    }

    public static void Hold(KeyCode[] keys, int frames)
    {
        Input.Held.UnionWith(keys);
        for (int i = 0; i < frames; i++)
        {
            Engine.Step();
        }
        Input.Held.ExceptWith(keys);
    }

    /// <summary>Invokes onClick of the active button of that name, then runs one frame.</summary>
    public static void Click(string name)
    {
        var button = Engine.All<Button>().FirstOrDefault(b => b.name == name && b.interactable);
        if (button == null)
        {
            Engine.Print("Error: no active button " + name);
            return;
        }
        button.onClick.Invoke();
        Engine.Step();
    }

    public static void Touch(float x, float y, int frames)
    {
        Input.HeldTouches.Add(new UnityEngine.Touch { fingerId = 0, position = new Vector2(x, y) });
        for (int i = 0; i < frames; i++)
        {
            Engine.Step();
        }
        Input.HeldTouches.Clear();
    }

    /// <summary>One line: scene, player, pause, items, cut level, coins, timer, message, interact button, camera.</summary>
    public static string Status()
    {
        var s = "[" + Engine.SceneName + "]";
        var start = Engine.All<StartController>().FirstOrDefault();
        if (start != null)
        {
            s += string.Format(" title {0} about {1} icons {2}", Shown(start.ui1), Shown(start.ui2), Engine.Objects.Count(o => o.name == "LikeIcon(Clone)"));
        }
        var game = GameController.Instance;
        if (game != null && game.player != null)
        {
            var body = game.player.GetComponent<Rigidbody2D>();
            var items = Enum.GetValues<ItemPick.ItemType>().Where(game.player.HasItem);
            s += string.Format(" player {0} v {1} paused {2} items [{3}] cut {4}", game.player.transform.position, body.velocity,
                game.IsPause, string.Join(",", items), game.player.cutLevel);
            s += string.Format(" coins '{0}' timer '{1}'", game.moneyUIGo.activeInHierarchy ? game.moneyText.text : "",
                game.uiTimeText.gameObject.activeInHierarchy ? game.uiTimeText.text : "");
            if (game.uiMsgAnimator.gameObject.activeInHierarchy && game.uiMsgAnimator.CurrentState == "Show")
            {
                s += " message '" + game.uiMsgText.text + "'";
            }
            s += " interact " + Shown(game.interactButton.gameObject);
        }
        var camera = Camera.main;
        if (camera != null)
        {
            s += string.Format(" camera {0} size {1:F2}", camera.transform.position, camera.orthographicSize);
        }
        return s;
    }

    static string Shown(GameObject go) => go.activeInHierarchy ? "shown" : "hidden";
}

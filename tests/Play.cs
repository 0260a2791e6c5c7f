using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes the way a player does, through the example's commands.
/// </summary>
public static class Play
{
    public static void Load(string scene)
    {
        Project.Setup();
        Engine.Out = null;
        Engine.LoadScene(scene);
    }

    public static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Commands.Execute(command);
        }
    }

    public static GameObject Find(string name) => Engine.Find(name);

    public static T Find<T>(string name) where T : Component => Engine.Find(name).GetComponent<T>();

    public static bool Logged(string line) => Engine.Log.Contains(line);

    public static int Count(string line) => Engine.Log.Count(l => l == line);

    /// <summary>Puts the player at x on the floor, as if walked there.</summary>
    public static void StandAt(float x)
    {
        GameController.Instance.player.transform.position = new Vector3(x, 1, 0);
        Run("wait 0.1");
    }

    public static void NoErrors()
    {
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
    }
}

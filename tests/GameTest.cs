using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine; the engine is static, so tests run one at a time.</summary>
public abstract class GameTest
{
    protected GameTest() => Engine.Reset();

    protected static string Scene => SceneManager.GetActiveScene().name;

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Scenes.Run(line);
    }

    /// <summary>From the start to the Game scene.</summary>
    protected static void Play()
    {
        Scenes.Start();
        Run("wait 0.1", "press MenuManager.Play");
    }

    /// <summary>From the start to the Game scene, then the find-match button.</summary>
    protected static void Host()
    {
        Play();
        Run("press MenuManager.RaiseCreateOrJoinLobbyEvent");
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    /// <summary>How many active objects have this name.</summary>
    protected static int Count(string name) => Engine.Look().Split('\n').Count(line => line.StartsWith(name + " "));

    protected static void Until(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds / Scenes.FrameSeconds && !done(); i++) Engine.Frame(Scenes.FrameSeconds);
        Assert.True(done());
    }

    protected static GameEventListener Listen(GameEvent gameEvent, UnityAction call)
    {
        var gameObject = new GameObject("Listener");
        gameObject.SetActive(false);
        var listener = gameObject.AddComponent<GameEventListener>();
        listener.Event = gameEvent;
        listener.Response = new UnityEvent();
        listener.Response.AddListener(call);
        gameObject.SetActive(true);
        return listener;
    }
}

using System;
using System.Collections.Generic;
using com.ootii.Messages;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game through the host, as a user types it.</summary>
static class Play
{
    public static GameManager Game { get { return GameManager.Instance; } }
    public static GameState State { get { return GameManager.Instance.GetGameState(); } }

    /// <summary>Starts the program as a new process would, the persistent root not yet made.</summary>
    public static void Boot(params string[] args)
    {
        typeof(DDOL).GetField("activesDDOL", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        Host.Start(args);
    }

    /// <summary>Starts the program and lets it reach the Lobby's menu.</summary>
    public static void Start(params string[] args)
    {
        Boot(args);
        Run(3);
    }

    public static void Do(params string[] lines)
    {
        foreach (string line in lines) Host.Command(line);
        Assert.Empty(Engine.exceptions);
    }

    public static void Run(float seconds) { Do(FormattableString.Invariant($"run {seconds}")); }

    /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
    public static void Until(Func<bool> condition, float seconds = 30)
    {
        for (int frames = (int)(seconds * 50); frames > 0 && !condition(); frames--) Engine.Frame();
        Assert.True(condition());
        Assert.Empty(Engine.exceptions);
    }

    public static void UntilInput() { Until(() => State.phase == GamePhase.WAIT_PLAYER_INPUT); }

    public static void LocalMatch(string scene = "LocalMatch")
    {
        Start();
        Do("click " + scene);
        Until(() => Game && State.phase == GamePhase.WAIT_PLAYER_INPUT);
    }

    public static T Find<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    public static GameObject Shown(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == name);
    }

    public static object Get(object target, string field)
    {
        for (Type t = target.GetType(); ; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
        }
    }

    /// <summary>The messages of a type sent from now on.</summary>
    public static List<IMessage> Listen(string type)
    {
        List<IMessage> messages = new List<IMessage>();
        MessageDispatcher.AddListener(type, messages.Add);
        return messages;
    }

    public static Ball Ball(int number) { return Game.GetBallByNumber(number); }

    /// <summary>Moves every ball but the cue ball and the ones kept off the table.</summary>
    public static void Park(params int[] keep)
    {
        foreach (Ball b in State.balls.Where(b => b.number != 0 && !keep.Contains(b.number)))
            b.transform.position = new Vector3(-20 - b.number, -20, 0);
    }

    /// <summary>Puts a ball between the cue ball and a pocket, and aims at it.</summary>
    public static void LineUp(int number, int pocket, float beforePocket = 1.5f)
    {
        Vector3 white = Game.GetWhiteBallPosition();
        Vector3 direction = (Scenes.PocketPositions[pocket] - white).normalized;
        Ball(number).transform.position = Scenes.PocketPositions[pocket] - direction * beforePocket;
        Aim(Ball(number).transform.position);
    }

    public static void Aim(Vector3 target)
    {
        Vector3 d = target - Game.GetWhiteBallPosition();
        Do("aim " + (Math.Atan2(d.y, d.x) * 180 / Math.PI).ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Shoots at full power and waits for the next turn.</summary>
    public static void Shoot()
    {
        Do("power 1", "shoot");
        Assert.Equal(GamePhase.GAME, State.phase);
        UntilInput();
    }

    public static string Output(Action action)
    {
        TextWriter out_ = Console.Out, error = Console.Error;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        Console.SetError(writer);
        try { action(); }
        finally { Console.SetOut(out_); Console.SetError(error); }
        return writer.ToString();
    }
}

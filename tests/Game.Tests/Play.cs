using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A start of the game on its own data folder, driven with the host's commands.</summary>
public sealed class Play : IDisposable
{
    public readonly string DataPath;
    public readonly List<string> Lines = new List<string>();
    /// <summary>Exceptions and errors the game logged: a test fails on any.</summary>
    public readonly List<string> Errors = new List<string>();
    public Host Host;

    public Play(string dataPath = null, int seed = 1)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "arena-test-" + Guid.NewGuid().ToString("N"));
        Host = new Host(DataPath, seed, Output);
    }

    void Output(string line)
    {
        Lines.Add(line);
        if (line.StartsWith("exception") || line.StartsWith("error")) Errors.Add(line);
    }

    public GameManager Game { get { return Host.Scene.Game; } }
    public Ninja Player { get { return Game.player; } }
    public SaveState Save { get { return SaveManager.Instance.state; } }

    public Play Do(params string[] commands)
    {
        foreach (string c in commands) Host.Run(c);
        return this;
    }

    /// <summary>A new start of the app on the same data folder.</summary>
    public Play Restart(int seed = 1)
    {
        Lines.Clear();
        Host = new Host(DataPath, seed, Output);
        return this;
    }

    /// <summary>A new start, in a run, with the rivals calmed down.</summary>
    public static Play Running()
    {
        Play play = new Play();
        play.Do("wait 1.5", "name Neo").StartRun();
        play.Calm();
        play.Player.pController.lastDirection = Vector2.right;
        return play.Do("wait 0.05");
    }

    /// <summary>A save that has played once, so the menus open on the dead screen.</summary>
    public static Play Played()
    {
        Play play = new Play();
        SaveManager.Instance.SetFirstPlay(false);
        PlayerPrefs.SetInt("TutorialSeen", 1);
        return play.Restart().Do("wait 1.5");
    }

    /// <summary>The run ends with this score after this many seconds: a rival kills the player.</summary>
    public void EndRun(int score, float time = 10f)
    {
        Calm();
        Player.score = Game.playerScore = score;
        Game.playerDieTime = time;
        this.RivalStrikes();
        Do("wait 4");
    }

    /// <summary>Past the first tutorial and into a run.</summary>
    public Play StartRun()
    {
        PlayerPrefs.SetInt("TutorialSeen", 1);
        return Do("click GameManager.ClickedPlayButton");
    }

    public bool Said(string text) { return Lines.Any(l => l.Contains(text)); }

    /// <summary>Puts a rival right in front of the player, inside the sword's reach.</summary>
    public Ninja RivalInReach(float x = 1.6f, float y = 0.3f, Ninja except = null)
    {
        Ninja rival = Game.ninjas.First(n => n != Player && n != except && n.gameObject.activeSelf && !n.isDead);
        Hold(rival);
        rival.transform.position = Player.transform.position + new Vector3(x, y, 0);
        Player.pController.lastDirection = Vector2.right;
        return rival;
    }

    /// <summary>Every rival stands still, apart from the others, and far from the player.</summary>
    public void Calm()
    {
        Player.transform.position = new Vector3(0, 20, 1);
        for (int i = 0; i < Game.ninjas.Count; i++)
        {
            if (Game.ninjas[i] == Player) continue;
            Hold(Game.ninjas[i]);
            Game.ninjas[i].transform.position = new Vector3(-40 + (i % 9) * 10, -40 + (i / 9) * 10, 1);
        }
    }

    /// <summary>Stops a rival's own moves.</summary>
    public static void Hold(Ninja rival)
    {
        rival.GetComponent<Brain>().enabled = false;
        rival.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    public void Dispose()
    {
        Engine.Step();
        Assert.Empty(Errors);
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}

public static class PlayExtensions
{
    /// <summary>A rival next to the player swings at it: in front of it, or behind it with side -1.</summary>
    public static Ninja RivalStrikes(this Play play, float side = 1f)
    {
        Ninja rival = play.Game.ninjas.First(n => n != play.Player && n.gameObject.activeSelf && !n.isDead && !n.isBlinking);
        Play.Hold(rival);
        rival.transform.position = play.Player.transform.position + new Vector3(1.6f, 0.3f, 0) * side;
        rival.body.rotation = Quaternion.Euler(0, 0, side > 0 ? 270 : 90);
        rival.swingSword();
        return rival;
    }
}

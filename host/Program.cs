// The start: builds the scene, runs the frame loop and takes typed commands, as Unity's player
// and the phone would. Unity's part, not the game's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using CnControls;
using FyberPlugin;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // The default save folder is ".arena-game" under the user's home folder; "--data" replaces
        // it and "--seed" replaces the seed of 1.
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".arena-game");
        int seed = 1;
        string script = null;
        // The bound stops one short of the end, so every flag read here has a value after it; a
        // flag given as the last argument is ignored. For example, "--seed 5" sets seed to 5, but
        // "--seed" alone leaves it at 1.
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--seed") seed = int.Parse(args[++i]);
            else if (args[i] == "-c") script = args[++i];
        }

        Host host = new Host(data, seed, Console.WriteLine);
        // With "-c", each piece between semicolons is one command, so "-c 'wait 2;show'" runs two
        // commands; without it, commands come line by line from standard input.
        IEnumerable<string> lines = script != null ? script.Split(';') : ReadLines();
        foreach (string line in lines)
        {
            try
            {
                // A false result from Run, after "quit" or once the app has asked to quit, stops
                // reading further commands.
                if (!host.Run(line.Trim())) break;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is InvalidCastException)
            {
                // Only these three kinds are caught: a missing word such as "wait" alone raises
                // IndexOutOfRangeException, and "wait x" raises FormatException. Any other
                // exception ends the program. After a caught error, the next command still runs.
                Console.WriteLine("cannot read the command '" + line.Trim() + "': " + e.Message);
            }
        }
        // The exit code is 0 however the commands ended.
        return 0;
    }

    /// <summary>
    /// The iterator reads one line only when the loop asks for it, so each command runs before the
    /// next line is read.
    /// </summary>
    static IEnumerable<string> ReadLines()
    {
        string line;
        while ((line = Console.ReadLine()) != null) yield return line;
    }
}

/// <summary>Runs the game and carries out the commands of the README.</summary>
public class Host
{
    public readonly Scene Scene;
    /// <summary>
    /// Receives every line that the host reports: results of "show", unknown commands and errors
    /// from clicks.
    /// </summary>
    readonly Action<string> output;

    /// <summary>
    /// Building the scene also hooks output to the engine's reports, so the first frame's messages
    /// reach it too.
    /// </summary>
    public Host(string dataPath, int seed, Action<string> output)
    {
        this.output = output;
        Scene = Scene.Build(dataPath, seed, output);
    }

    /// <summary>
    /// Read anew on each use, so it always gives the scene's current GameManager.
    /// </summary>
    GameManager Game { get { return Scene.Game; } }

    /// <summary>Carries out one command; false once the app has ended.</summary>
    public bool Run(string line)
    {
        // A blank line does nothing and does not advance a frame.
        if (line.Length == 0) return true;
        // Splitting at the first space only keeps the rest intact for "name". For example, "stick
        // 0.5  -1" gives rest "0.5  -1" and words ["0.5", "-1"], because empty entries are
        // dropped.
        string[] parts = line.Split(' ', 2);
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (parts[0])
        {
            case "click": Click(words); break;
            // The whole rest, inner spaces included, becomes the text of whichever name field
            // NameField picks.
            case "name": NameField().text = rest; break;
            case "stick":
                // Every active joystick that has axes gets the same two values, so both
                // orientations' sticks agree when both are active.
                foreach (SimpleJoystick stick in Find<SimpleJoystick>().Where(j => j.gameObject.activeInHierarchy && j.HorizintalAxis != null))
                {
                    stick.HorizintalAxis.Value = Number(words[0]);
                    stick.VerticalAxis.Value = Number(words[1]);
                }
                break;
            // The player acts only while their object is active, that is, while a game is being
            // played.
            case "attack": if (Game.player.gameObject.activeSelf) Game.player.swingSword(); break;
            case "blink": if (Game.player.gameObject.activeSelf) Game.player.blink(); break;
            // Any "key" command presses Escape, whatever words follow it.
            case "key": Input.Press(KeyCode.Escape); break;
            // "wait" lets the engine run for the given seconds and returns straight away, skipping
            // the single frame step below.
            case "wait": Engine.Run(Number(words[0])); return !Application.QuitRequested;
            case "rotate":
                // The screen turns only to an orientation that the game allows.
                bool portrait = rest == "portrait";
                // For example, "rotate portrait" does nothing while Screen.autorotateToPortrait is
                // false; any word other than "portrait" asks for landscape-left.
                if (portrait ? Screen.autorotateToPortrait : Screen.autorotateToLandscapeLeft)
                    Screen.orientation = portrait ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
                break;
            // Only "off" cuts the network; any other word, or none, makes it reachable.
            case "network": Application.internetReachability = rest == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
            case "ads": AdNetwork.HasAds = rest != "off"; break;
            case "notify": OneSignal.Deliver(rest); break;
            case "pause": Engine.SetPaused(true); break;
            case "resume": Engine.SetPaused(false); break;
            // "show" reports the state without advancing a frame, so repeated shows see the same
            // moment.
            case "show": output(Show()); return true;
            case "quit": return false;
            // An unknown command is reported and, like "show", does not step a frame.
            default: output("unknown command: " + line); return true;
        }
        // Every other command is followed by one frame, so its effect is processed before the next
        // command; the result turns false once the app has asked to quit.
        Engine.Step();
        return !Application.QuitRequested;
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse with a dot whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// The portrait fields carry the "2" suffix. The dead screen's field wins whenever that screen
    /// is active; otherwise the main screen's field is used.
    /// </summary>
    InputField NameField()
    {
        if (Game.orientationType == GameManager.OrientationType.PORTRAIT)
            return Game.deadScene2.activeSelf ? Game.deadSceneInputField2 : Game.mainSceneInputField2;
        return Game.deadScene.activeSelf ? Game.deadSceneInputField : Game.mainSceneInputField;
    }

    /// <summary>The scene's components of a type, the ones on screen first.</summary>
    public List<T> Find<T>() { return FindAll(typeof(T)).Cast<T>().ToList(); }

    /// <summary>
    /// Inactive objects are searched as well. The sort is stable, so active components come first
    /// and each group keeps the order of the scene's tree.
    /// </summary>
    List<Component> FindAll(Type type)
    {
        List<Component> found = new List<Component>();
        foreach (GameObject root in Engine.Roots) Collect(root, type, found);
        return found.OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ToList();
    }

    /// <summary>
    /// A depth-first walk. IsInstanceOfType also matches subclasses and interfaces of the asked
    /// type.
    /// </summary>
    static void Collect(GameObject go, Type type, List<Component> found)
    {
        found.AddRange(go.GetComponents<Component>().Where(type.IsInstanceOfType));
        foreach (Transform child in go.transform) Collect(child.gameObject, type, found);
    }

    // click Type[.name].Method [arg]: what a UI button's OnClick does.
    void Click(string[] words)
    {
        // "Type.Method" takes the first component of that type. "Type.name.Method" also requires
        // the object's name: "GameManager.X.play" needs an object named X. The type name is looked
        // up only in GameManager's assembly.
        string[] path = words[0].Split('.');
        Type type = typeof(GameManager).Assembly.GetType(path[0]);
        // With two parts, path[1] is the method name, so the length test skips the name check.
        Component target = type == null ? null : FindAll(type).FirstOrDefault(c => path.Length < 3 || c.gameObject.name == path[1]);
        if (target == null) { output("no " + words[0]); return; }
        string methodName = path[path.Length - 1];
        // Words after the path are the arguments. Of the public instance methods with that name
        // and at least that many parameters, the one with the fewest is chosen. For example,
        // "click T.M 3" picks M(int) over M(int, int).
        int argCount = words.Length - 1;
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == methodName && m.GetParameters().Length >= argCount)
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
        if (method == null) { output("no method " + words[0]); return; }
        // Each given word is converted to its parameter's type, with nullable types unwrapped.
        // Parameters left over take their default value, or null when they have none. A failed
        // conversion reaches the catch in Main.
        object[] args = method.GetParameters().Select((p, i) => i < argCount
            ? Convert.ChangeType(words[i + 1], Nullable.GetUnderlyingType(p.ParameterType) ?? p.ParameterType, CultureInfo.InvariantCulture)
            : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
        try
        {
            // A method that returns an IEnumerator is started as a coroutine on the target, as a
            // Unity button would run it.
            object result = method.Invoke(target, args);
            if (result is System.Collections.IEnumerator routine) ((MonoBehaviour)target).StartCoroutine(routine);
        }
        catch (TargetInvocationException e) { output("exception " + e.InnerException); }
    }

    /// <summary>
    /// Names of GameManager fields; Show checks each name and its "2" portrait twin.
    /// </summary>
    static readonly string[] screens = { "mainScene", "deadScene", "inGameScene", "tutorialScene", "settingsScene", "getPreviousLevelPopup",
        "screenShotPopUp", "skinUnlockedScreen", "skinsScene", "ratePopUp", "newPopupPanel", "watchSkinAdPanel", "trySkinPanel" };

    /// <summary>What is on screen and in the save.</summary>
    public string Show()
    {
        GameManager gm = Game;
        bool portrait = gm.orientationType == GameManager.OrientationType.PORTRAIT;
        StringBuilder sb = new StringBuilder();
        List<string> active = new List<string>();
        foreach (string s in screens)
            foreach (string name in new[] { s, s + "2" })
            {
                // A name with no public field, or a field that does not hold a GameObject, is
                // skipped silently.
                FieldInfo f = typeof(GameManager).GetField(name);
                if (f != null && f.GetValue(gm) is GameObject go && go.activeInHierarchy) active.Add(name);
            }
        sb.AppendLine("screens: " + string.Join(", ", active));
        sb.AppendLine("mode: " + gm.gameMode + ", orientation: " + gm.orientationType + (gm.isInTryMode ? ", trying a skin" : ""));
        Ninja p = gm.player;
        // The player counts as alive only when active and not dead; the skin is shown only while
        // the player is active.
        sb.AppendLine("player: " + p.ninjaName + (p.gameObject.activeSelf && !p.isDead ? " alive" : " not playing") + ", score " + gm.playerScore
            + ", kills " + gm.playerKillCount + ", sword " + p.swordSize.ToString("0.00", CultureInfo.InvariantCulture) + ", position " + p.transform.position
            + (p.gameObject.activeSelf ? ", skin " + p.equippedSkin.skinName : "") + (p.hasFlag ? ", has the flag" : ""));
        // Each row's child 2 holds the name text under its first child, and child 1 holds the
        // score, in the layout BuildCanvas gives the rows; each row prints as name, then score.
        Transform board = portrait ? gm.leaderBoard2 : gm.leaderBoard;
        List<string> rows = new List<string>();
        foreach (Transform row in board)
            rows.Add(row.GetChild(2).GetChild(0).GetComponent<Text>().text + " " + row.GetChild(1).GetComponent<Text>().text);
        sb.AppendLine("leaderboard: " + string.Join(" | ", rows));
        // The count of distinct names shows when rivals share a name: three rivals with two names
        // print "3, 2 names".
        List<Ninja> rivals = gm.ninjas.Where(n => n != p && n.gameObject.activeSelf).ToList();
        sb.AppendLine("rivals in play: " + rivals.Count + ", " + rivals.Select(n => n.ninjaName).Distinct().Count() + " names: "
            + string.Join(", ", rivals.Select(n => n.ninjaName + " " + n.score + " at " + (Vector2)n.transform.position)));
        // Team scores are printed only in team mode.
        if (gm.gameMode == GameManager.GameMode.TEAM)
            sb.AppendLine("teams: " + gm.team1Name.text + " " + gm.team1PercentageText.text + " (" + gm.team1Score.text + ") / "
                + gm.team2Name.text + " " + gm.team2PercentageText.text + " (" + gm.team2Score.text + "), bar " + gm.team2Bar.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)
                + ", player in team " + gm.playerTeamId);
        SaveState st = SaveManager.Instance.state;
        sb.AppendLine("best: score " + st.bestScore + ", kills " + st.bestKill + ", time " + st.bestSurviveTime + "s; classic " + st.bestScoreClassic + "/" + st.bestKillClassic + "/" + st.bestSurviveTimeClassic
            + "s; flag " + st.bestScoreFlag + "/" + st.bestKillFlag + "/" + st.bestFlagHoldTime + "s; team " + st.bestScoreTeam + "/" + st.bestKillTeam + "/" + st.teamModeMaxPercentage + "%");
        sb.AppendLine("last: score " + st.lastScore + ", kills " + st.lastKill + ", time " + st.lastSurviveTime + "s; flag hold " + st.lastFlagHoldTime + "s");
        sb.AppendLine("name field: " + NameField().text);
        // The equipped mark takes precedence over the locked mark. Progress text is shown only
        // while its object is active.
        sb.Append("skins: " + string.Join(", ", gm.skinsList.Select(s => s.skinName + (s.skinName == st.equippedSkinName ? " (equipped)" : s.isLocked ? " (locked" + (s.progressText.gameObject.activeSelf ? " " + s.progressText.text : "") + ")" : ""))));
        return sb.ToString();
    }
}

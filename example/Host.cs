using System;
using System.Globalization;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Starts the game and carries out typed commands: the pointer, the keys and the buttons a player would
/// use, and a look at the state. No game logic lives here.
/// </summary>
public static class Host
{
    const string Help = @"Commands:
  run SECONDS        let the game run (50 frames a second)
  click BUTTON       click an active button (state lists them)
  type INPUT TEXT    write into an input field
  key KEY            press a key for the next frame (Escape)
  button NAME        press an input button for the next frame (Fire4[1])
  aim DEGREES        turn the cue of the player in turn (0 points right, counter-clockwise)
  power X            drag the cue to power X, 0 to 1
  spin X Y           set the spin of the shot, each -1 to 1
  shoot              release the cue
  place X Y          drag the cue ball to X Y (ball in hand)
  tap N              tap ball N
  spells             open or close the spells widget
  select I           select spell I of the widget
  state              show the scene, the match and the screen
  quit";

    /// <summary>Arguments KEY=VALUE set PlayFab title data, then IntroLoading loads.</summary>
    public static void Start(string[] args)
    {
        Engine.Reset();
        foreach (string arg in args.Where(a => a.Contains('=')))
            PlayFabClientAPI.TitleData[arg.Substring(0, arg.IndexOf('='))] = arg.Substring(arg.IndexOf('=') + 1);
        Scenes.Register();
        SceneManager.LoadScene(SceneNames.LOADING);
        Engine.Frame();
    }

    /// <summary>Carries out one command line, printing what goes wrong; false once the game quits.</summary>
    public static bool Execute(string line)
    {
        try { Command(line); }
        catch (Exception e) { Console.WriteLine(e.Message); }
        Debug.Flush();
        return !Engine.quitRequested;
    }

    /// <summary>Carries out one command line; a wrong command throws.</summary>
    public static void Command(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length > 0) Engine.Run(() => Command(words[0], words.Skip(1).ToArray()));
    }

    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    static void Command(string verb, string[] args)
    {
        switch (verb)
        {
            case "help": Console.WriteLine(Help); break;
            case "run":
                for (int frames = (int)Math.Round(Number(args[0]) / 0.02f); frames > 0 && !Engine.quitRequested; frames--) Engine.Frame();
                break;
            case "click":
                Button button = Find<Button>(args[0]);
                if (!button.interactable) throw new InvalidOperationException(args[0] + " is not interactable");
                button.onClick.Invoke();
                break;
            case "type": Find<InputField>(args[0]).text = args.Length > 1 ? args[1] : ""; break;
            case "key":
            case "button": Input.Press(args[0]); break;
            case "aim": Player().SetRotationInput(Number(args[0])); break;
            case "power":
                Player().OnBeginCueSliderDrag();
                Player().SetIntensityInput(Number(args[0]));
                break;
            case "spin": Player().SetSpinInput(new Vector2(Number(args[0]), Number(args[1].Split(' ')[0]))); break;
            case "shoot": Player().OnEndCueSliderDrag(); break;
            case "place":
                Input.mousePosition = new Vector3(Number(args[0]), Number(args[1].Split(' ')[0]), 0);
                Engine.SendToObject(GameManager.Instance.GetWhiteBall().gameObject, "OnMouseDrag");
                Engine.SendToObject(GameManager.Instance.GetWhiteBall().gameObject, "OnMouseUp");
                break;
            case "tap": Engine.SendToObject(GameManager.Instance.GetBallByNumber((int)Number(args[0])).gameObject, "OnMouseDown"); break;
            case "spells":
                Player().ToggleSpellsWidget();
                Console.WriteLine("spells widget " + (Player().IsSpellsWidgetVisible() ? "open: " + Spells(Player()) : "closed"));
                break;
            case "select": Player().SelectSpell((int)Number(args[0])); break;
            case "state": Console.WriteLine(State()); break;
            case "quit": Engine.quitRequested = true; break;
            default: throw new ArgumentException("unknown command " + verb + "; help lists them");
        }
    }

    static T Find<T>(string name) where T : Component
    {
        T found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name || c.name == name + "(Clone)");
        if (found == null) throw new ArgumentException("no active " + typeof(T).Name + " named " + name);
        return found;
    }

    static PlayerController Player()
    {
        if (!GameManager.Instance || GameManager.Instance.GetCurrentPlayer() == null) throw new InvalidOperationException("no player in turn");
        return GameManager.Instance.GetCurrentPlayer();
    }

    static string Spells(PlayerController player)
    {
        return string.Join(", ", player.GetSpells().Select((s, i) => i + " " + s.type + (s.isSelected ? " (selected)" : "")));
    }

    static string State()
    {
        Room room = PhotonNetwork.room;
        string text = "scene " + SceneManager.GetActiveScene().name + ", " + (PhotonNetwork.connected ? "connected" : "not connected")
            + (room == null ? ", no room" : ", room " + room.name + (PhotonNetwork.offlineMode ? " (offline)" : " (online)")
                + string.Join("", room.customProperties.Select(p => " " + p.Key + "=" + p.Value)))
            + "\nplayer " + PlayFabAuthenticator.Instance?.playFabId + " '" + PlayFabAuthenticator.Instance?.playFabDisplayName + "'";
        GameManager manager = GameManager.Instance;
        if (manager)
        {
            GameState game = manager.GetGameState();
            PlayerController current = manager.GetCurrentPlayer();
            text += "\nphase " + game.phase + ", turn of player " + game.currentPlayer + " " + current?.GetName()
                + ", " + manager.GetTimeRemaining().ToString("F1") + " s left" + (game.canMoveWhiteBall ? ", ball in hand" : "")
                + (game.winner != null ? ", winner player " + game.winner : "");
            foreach (PlayerController p in game.players.OrderBy(p => p.order))
                text += "\nplayer " + p.order + " " + p.GetName() + (p.GetComponent<CPUController>().enabled ? " (CPU)" : "")
                    + ": group " + p.playerBallType + ", spells " + Spells(p) + (p.IsSpellsWidgetVisible() ? ", widget open" : "");
            foreach (Ball b in game.balls.OrderBy(b => b.number))
            {
                Catalyst catalyst = b.GetComponentInChildren<Catalyst>();
                text += "\n  ball " + b.number + " " + b.transform.position + (b.isPoted ? " potted" : "")
                    + (b.IsMoving() ? " moving" : "") + (catalyst ? " catalyst " + catalyst.GetCatalystType() : "");
            }
            text += "\npockets " + string.Join(", ", manager.GetPockets().Select(p => p.name + " " + p.GetPowerUp()));
            text += "\nactive spells " + string.Join(", ", game.spells.Select(s => s.GetType().Name + " of player " + s.playerSide));
        }
        text += "\nscreen:";
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
            text += "\n  " + t.name + ": " + t.text;
        foreach (Image i in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.IsActive() && (i.sprite || i.fillAmount < 1)))
            text += "\n  " + i.name + ": " + (i.sprite ? i.sprite.name : "") + (i.fillAmount < 1 ? " fill " + i.fillAmount.ToString("F2") : "");
        string shown = string.Join(", ", UnityEngine.Object.FindObjectsOfType<GameObject>()
            .Where(g => g.name.StartsWith("AimLine") || g.name.StartsWith("Canopy") || g.name.EndsWith("Aura(Clone)") || g.name == "FreezeAura"
                || g.name.StartsWith("SettingsMenu") || g.name.StartsWith("NewVersionPanel") || g.name.StartsWith("Fireball"))
            .Select(g => g.name));
        if (shown != "") text += "\n  shown: " + shown;
        text += "\n  buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name + (b.interactable ? "" : " (disabled)")));
        return text;
    }
}

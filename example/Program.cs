// The host program: it does Unity's part for the game's one scene. It builds the scene's objects as the Inspector
// wires them, runs frames on the engine stand-in, reads commands and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// The controller whose fields Load fills in as the Inspector would; Command and Screen read
    /// the scene through it.
    /// </summary>
    public static UiController ui;
    /// <summary>
    /// The dialogs and panels that Screen reports, each only while it is active in the hierarchy.
    /// </summary>
    private static List<GameObject> panels;

    /// <summary>
    /// Every scene object is made here. A null parent leaves it at the root, and x and y are local
    /// to the parent, so a child's world position adds its parent's.
    /// </summary>
    private static GameObject make(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
    {
        GameObject made = new GameObject(name);
        made.transform.parent = parent?.transform;
        made.transform.localPosition = new Vector3(x, y, 0);
        if (!active)
        {
            made.SetActive(false);
        }
        return made;
    }
    private static TextMesh label(string name, string shown, GameObject parent = null)
    {
        TextMesh mesh = make(name, parent).AddComponent<TextMesh>();
        mesh.text = shown;
        return mesh;
    }
    /// <summary>
    /// A clickable object: the Collider2D lets clicks and the button list find it. Its sprite is
    /// loaded under its own name, which is how Screen notices a swapped image.
    /// </summary>
    private static GameObject button(string name, GameObject parent, float x, float y)
    {
        GameObject made = make(name, parent, x, y);
        made.AddComponent<Collider2D>();
        made.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(name);
        return made;
    }
    private static GameObject[] row(string name, GameObject parent, int count)
    {
        return Enumerable.Range(1, count).Select(i => make(name + i, parent, 0, 0, false)).ToArray();
    }

    // a new scene, as Unity loads it; a seed makes the reels repeatable
    public static void Load(int? seed = null)
    {
        // Clears every object, coroutine, the clock and input from the last run, so Load can be
        // called again for a fresh scene.
        Host.Reset();
        if (seed != null)
        {
            // Reseeding makes the random reel stops and the shuffled mini game prizes repeat from
            // run to run.
            UnityEngine.Random.InitState(seed.Value);
        }
        make("camera").AddComponent<Camera>();
        GameObject game = make("game");
        game.AddComponent<SlotsServerRequest>();
        ui = game.AddComponent<UiController>();
        ui.creditTextMesh = label("credits", "0");
        ui.betTextMesh = label("bet", "1");
        ui.totalBetTextMesh = label("total_bet", "1");
        ui.linesTextMesh = label("lines", "1");
        ui.paidTextMesh = label("paid", "0");
        ui.freeSpinsTextMesh = label("free_spins", "");
        ui.freeSpinsWinningsMesh = label("free_spins_win", "");
        ui.GameButtons = make("buttons", null, 0, -2.3f);
        string[] names = { UiController.B_SPIN, UiController.B_BETMAX, UiController.B_BETONE, UiController.B_LINES, UiController.B_PAYTABLE, UiController.B_LEADER };
        for (int i = 0; i < names.Length; i++)
        {
            // Lays the six buttons out right to left, 1.5 apart: the first at x 4 and the sixth at
            // -3.5, all 2.3 below the centre through their parent.
            button(names[i], ui.GameButtons, 4 - 1.5f * i, 0);
        }
        // This must follow the loop above, since find only sees objects already made.
        ui.paytableButton = find(UiController.B_PAYTABLE).GetComponent<SpriteRenderer>();
        ui.payTableButtonImage = Resources.Load<Sprite>("paytable");
        ui.backToGameButtonImage = Resources.Load<Sprite>("back_to_game");
        ui.soundButton = button(UiController.B_AUDIO, null, 4, 2.3f);
        ui.audioOnSprite = Resources.Load<Sprite>("audio_on");
        ui.audioOffSprite = Resources.Load<Sprite>("audio_off");
        // The bonus bar is a clickable button that also carries text, so it shows both in the text
        // line and in the button list of Screen.
        ui.bonusTextMesh = button(UiController.BAR_BONUS, null, 0, 2.3f).AddComponent<TextMesh>();
        ui.freeCoinsLevelsObjects = row("level", null, 5);
        ui.rightBorderObjects = new[] { make("right_border") };
        ui.tapjoyObject = make("tapjoy");
        ui.ambienceAudioSource = game.AddComponent<AudioSource>();
        ui.ambienceAudioSource.clip = Resources.Load<AudioClip>("ambience");
        ui.ambienceAudioSource.loop = true;
        ui.winAudioClips = Enumerable.Range(0, 10).Select(i => Resources.Load<AudioClip>("win" + i)).ToArray();
        for (int i = 0; i < ui.reelObjects.Length; i++)
        {
            // Reel i sits at x 2i - 4, so the first reel is at -4 and each next one is 2 to the
            // right.
            ui.reelObjects[i] = make("reel" + (i + 1), null, 2 * i - 4, 0);
            Wheel wheel = ui.reelObjects[i].AddComponent<Wheel>();
            wheel.reelIndex = i;
            // Three symbols per reel sit at local y 1, 0 and -1, top to bottom as Wheel expects;
            // each gets the SpriteRenderer that Wheel sets.
            wheel.symbols = Enumerable.Range(0, 3).Select(r => make("symbol", ui.reelObjects[i], 0, 1 - r)).ToArray();
            foreach (GameObject symbol in wheel.symbols)
            {
                symbol.AddComponent<SpriteRenderer>();
                symbol.AddComponent<Animator>();
            }
        }
        ui.linesObject = make("paylines");
        ShowPayLines payLines = ui.linesObject.AddComponent<ShowPayLines>();
        // Twenty lines and twenty numbers, one for each payline that ResultChecker defines.
        payLines.lines = row("line", ui.linesObject, 20);
        payLines.lineNumbers = row("number", ui.linesObject, 20);

        ui.coinParticles = make("coins", null, 0, 0, false).AddComponent<ParticleSystem>();
        // It starts at x 12, outside the view of a camera of orthographic size 5 at 1280 by 720,
        // which reaches about 8.9 to either side.
        ui.paytableObject = make("paytable_panel", null, 12, 0, false);
        ui.miniGameObject = make("minigame", null, 0, 0, false);
        minigame.MiniGameObjects miniGame = ui.miniGameObject.AddComponent<minigame.MiniGameObjects>();
        miniGame.titleText = label("title", "", ui.miniGameObject);
        // Four pick boxes sit at x -3, -1.5, 0 and 1.5; each is a button with a TextMesh, which
        // MiniGameObjects fills with '?' or the prize.
        miniGame.items = Enumerable.Range(1, 4).Select(i => button("pick" + i, ui.miniGameObject, 1.5f * i - 4.5f, -1.2f).AddComponent<TextMesh>()).ToArray();
        button("close", ui.miniGameObject, 3, -1.2f);
        ui.menuDialogRequest = make("menu", null, 0, 0, false);
        ui.menuDialogRequest.AddComponent<dialogrequest.AppsDialogRequest>().winningsText = label("winnings", "0", ui.menuDialogRequest);
        ui.messageDialog = make("message", null, 0, 0, false).AddComponent<MessageDialog>();
        ui.messageDialog.titleText = label("title", "", ui.messageDialog.gameObject);
        ui.messageDialog.messageText = label("text", "", ui.messageDialog.gameObject);
        ui.exitDialogComponent = make("exit", null, 0, 0, false).AddComponent<ExitDialog>();
        ui.exitDialogComponent.uiController = ui;
        label("question", "Leave the game?", ui.exitDialogComponent.gameObject);
        button("yes", ui.exitDialogComponent.gameObject, -1, 0);
        button("no", ui.exitDialogComponent.gameObject, 1, 0);
        // The order here is the order in which Screen prints the open panels.
        panels = new List<GameObject> { ui.paytableObject, ui.miniGameObject, ui.menuDialogRequest, ui.messageDialog.gameObject, ui.exitDialogComponent.gameObject };

        // The first frame runs Awake and Start on every active behaviour, so the reels show
        // symbols before the first Screen. Then every behaviour is told that the app has focus.
        Host.Frame();
        Host.Focus(true);
    }

    public static GameObject find(string name)
    {
        // Only objects active in the hierarchy are seen, and the last one made wins. So a name
        // used twice, such as title in the mini game and in the message dialog, finds the later
        // one while both are shown.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).LastOrDefault(g => g.name == name);
    }
    public static string text(string name)
    {
        return find(name)?.GetComponent<TextMesh>().text;
    }

    // a button's name clicks it, "back" presses Escape, "wait S" runs S seconds; it returns what the screen shows
    public static string Command(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each command runs one second of frames unless it is 'wait S'; TryParse below replaces
        // this only for that form.
        float seconds = 1;
        // The whole command is looked up as a name, so 'wait 2' matches nothing and falls through
        // to the wait branch.
        GameObject target = find(command);
        if (command == "back")
        {
            Input.Press(KeyCode.Escape);
        }else if (target?.GetComponent<Collider2D>() != null)
        {
            // The click lands at the target's screen point; in the next frame
            // MyUtils.clickedCollider turns it back into world space and takes the last-made
            // collider there.
            Input.Click(Camera.main.WorldToScreenPoint(target.transform.position));
        }else if (words.Length != 2 || words[0] != "wait" || !float.TryParse(words[1], out seconds))
        {
            // Anything else, including 'wait' with a bad number, changes nothing and lists the
            // active colliders instead.
            return "nothing on screen is called '" + command + "'; the buttons are: "
                + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Collider2D>().Select(c => c.name));
        }
        // Only a clicked child with text, such as a pick box, is reported; root buttons are
        // excluded, and the bar's buttons have no TextMesh.
        TextMesh clicked = target?.transform.parent == null ? null : target.GetComponent<TextMesh>();
        // One frame delivers the click, since Frame clears input at its end.
        Host.Frame();
        // The text is read right after that frame and before the wait, so a revealed box is
        // reported even if the following seconds change or hide it.
        string revealed = clicked != null ? command + " shows " + clicked.text + Environment.NewLine : "";
        // Runs about 60 frames per simulated second, so 'wait 2' runs some 120 frames.
        Host.Run(seconds);
        return revealed + Screen();
    }
    public static string Screen()
    {
        List<string> lines = new List<string>();
        // Shows root labels only, and only while they are not empty; texts inside panels are
        // listed with their panel below.
        lines.Add(string.Join(" | ", UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => t.transform.parent == null && t.text != "")
            .Select(t => t.name + ": " + t.text)));
        for (int row = 0; row < 3; row++)
        {
            // getSymbolAt halves its argument, so 2 * row picks symbols[row]: row 1 passes 2 and
            // gets the middle symbol. Sprite names are symbol names, padded to nine characters to
            // form columns.
            lines.Add("  " + string.Join(" ", ui.reelObjects.Select(r => r.GetComponent<Wheel>().getSymbolAt(2 * row).GetComponent<SpriteRenderer>().sprite.name.PadRight(9))));
        }
        ShowPayLines payLines = ui.linesObject.GetComponent<ShowPayLines>();
        // Substring(6) cuts 'number' and Substring(4) cuts 'line' from the names that row made, so
        // number12 prints as 12.
        lines.Add("line numbers: " + string.Join(" ", payLines.lineNumbers.Where(n => n.activeSelf).Select(n => n.name.Substring(6)))
            + " | paylines shown: " + string.Join(" ", payLines.lines.Where(l => l.activeSelf).Select(l => l.name.Substring(4))));
        // Lists root buttons and the button bar only; panel buttons appear with their panel. A
        // sprite whose name differs from the button's is added in brackets, as with the sound
        // button after it switches to audio_off.
        lines.Add("buttons: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Collider2D>().Where(c => c.transform.parent == null || c.transform.parent == ui.GameButtons.transform)
            .Select(c => c.name + (c.GetComponent<SpriteRenderer>().sprite.name != c.name ? "(" + c.GetComponent<SpriteRenderer>().sprite.name + ")" : ""))));
        // Sound 1 means on. The playing clips are those of active audio sources, and the coin
        // count appears only while the particles object is active.
        lines.Add("sound: " + (SlotsPreferences.Instance.Sound == 1 ? "on" : "off") + " | playing: "
            + string.Join(" ", UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name))
            + " | bonus levels: " + ui.freeCoinsLevelsObjects.Count(l => l.activeSelf)
            + (ui.coinParticles.gameObject.activeSelf ? " | coins: " + ui.coinParticles.maxParticles : ""));
        foreach (GameObject panel in panels.Where(p => p.activeInHierarchy))
        {
            // The x is printed with two decimals so a panel sliding in shows; its direct children
            // follow, with their text where they have one.
            lines.Add("[" + panel.name + "] at x " + panel.transform.position.x.ToString("0.00") + ": " + string.Join(" | ",
                UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == panel.transform).Select(t => t.name + (t.GetComponent<TextMesh>() != null ? ": " + t.GetComponent<TextMesh>().text : ""))));
        }
        return string.Join(Environment.NewLine, lines);
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // An optional first argument is the seed; a non-numeric one makes int.Parse throw.
        Scene.Load(args.Length > 0 ? int.Parse(args[0]) : null);
        // Reading these singletons creates any that do not exist yet.
        Console.WriteLine("user: " + SlotsPreferences.Instance.User + " | ads loaded: " + MySingleton<AndroidAdMobController>.Instance.adsLoaded
            + " | signed in: " + MySingleton<playgames.GameManager>.Instance.authenticated);
        Console.WriteLine(Scene.Screen());
        // The loop ends on a quit request such as the exit dialog's yes, at the end of input, or
        // on 'quit'.
        for (string line; !Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(Scene.Command(line.Trim()));
        }
        // Behaviours are told that the app lost focus before it ends.
        Host.Focus(false);
        Console.WriteLine("bye");
    }
}

// Console host: does the Unity engine's part for the game's scripts. It builds the scenes that
// the editor would hold from the real classes, wires what the inspector would wire, and turns
// each typed line into one input event and one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DialogueEditor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Everything the input loop accepts; the default branch of Command prints it for an empty line or
/// an unknown first word.
/// </summary>
public static class Game
{
    public const string Commands = "Commands: next eye|mouth|head N, start, unlock eye|mouth|head NAME, unlockall, lockall, "
        + "move X Y, interact, enter NAME, exit NAME, flag NAME, resetflags, resetcutscenes, load SCENE, quit";

    /// <summary>
    /// Each type's parts, "None" first, with the attributes that the Level's dialogue reads.
    /// </summary>
    private static readonly (MaskComponent.Type type, string name, string[] attributes)[] parts =
    {
        (MaskComponent.Type.Eye, "None", []),
        (MaskComponent.Type.Eye, "Round", ["kind"]),
        (MaskComponent.Type.Eye, "Slit", ["scary"]),
        (MaskComponent.Type.Mouth, "None", []),
        (MaskComponent.Type.Mouth, "Smile", ["kind"]),
        (MaskComponent.Type.Head, "None", []),
        (MaskComponent.Type.Head, "Horns", ["scary"]),
    };
    /// <summary>
    /// Indexed by the integer value of MaskComponent.Type in BuildMask, so this order must follow
    /// the enum's order.
    /// </summary>
    private static readonly string[] folders = { "Eyes", "Mouth", "Head" };

    /// <summary>
    /// Set and cleared by the ConversationManager events hooked in Setup; Screen and the tests read
    /// it to know whether a conversation is still running.
    /// </summary>
    public static bool Talking;
    /// <summary>
    /// Set when Application.quitting fires; it ends the Main loop, and the screen of the step that
    /// quit is not printed.
    /// </summary>
    public static bool Quit;

    public static void Main()
    {
        // Must run before the first LoadScene, because buildSettings is empty until Setup fills it
        // and an unknown scene is only logged.
        Setup();
        Console.WriteLine("Scenes: " + string.Join(", ", SceneManager.buildSettings.Keys));
        Console.WriteLine(Commands);
        SceneManager.LoadScene("MaskSelect");
        Console.WriteLine(Screen());
        string line;
        // Ends on the quit command or at the end of input, when ReadLine gives null.
        while (!Quit && (line = Console.ReadLine()) != null)
        {
            var screen = Step(line);
            if (!Quit)
                Console.WriteLine(screen);
        }
    }

    /// <summary>
    /// Adds handlers to static events, so it is meant to run once per process: Main calls it, and
    /// so does the tests' static constructor.
    /// </summary>
    public static void Setup()
    {
        SceneManager.buildSettings["MaskSelect"] = BuildMaskSelect;
        SceneManager.buildSettings["Level"] = BuildLevel;
        ConversationManager.OnConversationStarted += () => Talking = true;
        ConversationManager.OnConversationEnded += () => Talking = false;
        Application.quitting += () => Quit = true;
    }

    /// <summary>
    /// One input event, then one frame; returns what the screen shows. A script's exception is
    /// printed, as the engine does.
    /// </summary>
    public static string Step(string line)
    {
        try
        {
            // Empty entries are dropped, so extra spaces are harmless; a blank line gives no first
            // word and lands in the default branch.
            Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            // A snapshot, because a script's Update may load a scene, which clears and refills the
            // live list while it is being walked.
            foreach (var o in SceneManager.objects.ToArray())
                o.SendMessage("Update");
            return Screen();
        }
        catch (Exception e)
        {
            // Missing words (index out of range), bad numbers, unknown types and failed Finds all
            // end up here; the screen then shows the error instead of the state, and that frame's
            // Update is skipped.
            return $"{e.GetType().Name}: {e.Message}";
        }
    }

    private static void Command(string[] words)
    {
        switch (words.FirstOrDefault())
        {
            case "next":
                // The step can be negative, as in "next eye -1"; the tests show it stops at the
                // first and last part rather than wrapping.
                Find<MaskSelector>(s => s.type == Type(words[1])).Next(int.Parse(words[2]));
                break;
            case "start":
                // Stands in for a click: a disabled button does nothing.
                if (Find<Button>().interactable)
                    Find<SceneLoader>().LoadScene("Level");
                else
                    Console.WriteLine("The Start button is disabled");
                break;
            case "unlock":
                var manager = Find<MaskManager>();
                // Type has already thrown for unknown words, so any type other than eye or mouth
                // can only be head.
                Action<string> unlock = Type(words[1]) switch
                {
                    MaskComponent.Type.Eye => manager.UnlockEye,
                    MaskComponent.Type.Mouth => manager.UnlockMouth,
                    _ => manager.UnlockHead,
                };
                unlock(words[2]);
                break;
            case "unlockall": Find<MaskManager>().UnlockAll(); break;
            case "lockall": Find<MaskManager>().LockAll(); break;
            case "move":
                // Invariant culture makes "0.5" parse the same whatever the machine's locale is.
                var move = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                // Wrapped the way the Input System delivers OnMove; the handler gets the vector
                // back through Get<Vector2>.
                Player().SendMessage("OnMove", new InputValue(move));
                break;
            case "interact": Player().SendMessage("OnInteract"); break;
            case "enter":
            case "exit":
                var message = words[0] == "enter" ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                // The collider is chosen by its object's name, e.g. "enter Villager", and handed
                // to every component on the player.
                Player().SendMessage(message, Find<Collider2D>(c => c.name == words[1]));
                break;
            case "flag": FlagManager.SetFlag(words[1]); break;
            case "resetflags": FlagManager.ResetFlags(); break;
            case "resetcutscenes": Find<CutScene>().ResetCutscenes(); break;
            case "load": Find<SceneLoader>().LoadScene(words[1]); break;
            case "quit": Find<MainMenu>().Quit(); break;
            default: Console.WriteLine(Commands); break;
        }
    }

    /// <summary>
    /// Throws in MaskSelect, which has a Player object but no PlayerInputHandler.
    /// </summary>
    private static GameObject Player() => Find<PlayerInputHandler>().gameObject;

    /// <summary>
    /// Case-insensitive, so "eye" matches Eye.
    /// </summary>
    private static MaskComponent.Type Type(string word) => Enum.Parse<MaskComponent.Type>(word, true);

    /// <summary>
    /// Walks the objects in creation order, so the first match is the earliest created.
    /// </summary>
    private static IEnumerable<T> All<T>() => SceneManager.objects.SelectMany(o => o.GetComponents<T>());

    /// <summary>
    /// The scene's first component of that type that matches, like the engine's FindObjectOfType.
    /// </summary>
    public static T Find<T>(Func<T, bool> match = null) where T : Component =>
        All<T>().FirstOrDefault(match ?? (c => true)) ?? throw new InvalidOperationException($"No {typeof(T).Name} in this scene");

    private static string Screen()
    {
        var player = All<PlayerInputHandler>().FirstOrDefault();
        // No PlayerInputHandler means the MaskSelect scene, shown as, e.g., "Eye: Round (locked) |
        // Mouth: None | Head: None | Start disabled".
        if (player == null)
            return string.Join(" | ", All<MaskSelector>().Select(s => $"{s.type}: {s.text.text}{(s.lockImage.enabled ? " (locked)" : "")}"))
                + $" | Start {(Find<Button>().interactable ? "enabled" : "disabled")}";
        var text = player.interactionText;
        // Worn parts are the player's grandchildren (Player, then a folder such as Eyes, then the
        // part) whose sprite is enabled; root objects have a null parent, which the ?. guards.
        var worn = SceneManager.objects.Where(o => o.transform.parent?.parent == player.transform && o.GetComponent<SpriteRenderer>().enabled);
        // At most two decimals, so a position of 0.2 prints as "0.2" and 0 as "0".
        return $"Player at ({player.transform.position.x:0.##}, {player.transform.position.y:0.##}) wearing [{string.Join(", ", worn.Select(o => o.name))}], "
            + (player.walk_anim.enabled ? "walking" : "idle") + (Talking ? ", talking" : "")
            + (text.enabled && text.text != "" ? $" | {text.text}" : "");
    }

    /// <summary>
    /// The mask parts and their MaskManager, and the player's part objects (disabled sprites).
    /// </summary>
    private static GameObject BuildMask()
    {
        // One MaskComponent per row of parts, all on one object in the table's order; MaskManager
        // is added after them, so from its Awake on it can see every part.
        var mask = new GameObject("Mask");
        foreach (var (type, name, attributes) in parts)
        {
            var component = mask.AddComponent<MaskComponent>();
            component.type = type;
            component.name = name;
            component.sprite = new Sprite();
            component.attributes = attributes.ToList();
        }
        mask.AddComponent<MaskManager>();
        // Builds Player/Eyes/Round-style paths for GameObject.Find; "None" gets no object. The
        // MaskSelect scene gets this Player too, which is why Screen tells scenes apart by
        // PlayerInputHandler.
        var player = new GameObject("Player");
        foreach (var type in Enum.GetValues<MaskComponent.Type>())
        {
            var folder = new GameObject(folders[(int)type], player.transform);
            foreach (var part in parts.Where(p => p.type == type && p.name != "None"))
                new GameObject(part.name, folder.transform).AddComponent<SpriteRenderer>().enabled = false;
        }
        return player;
    }

    private static void BuildMenu()
    {
        var menu = new GameObject("Menu");
        menu.AddComponent<MainMenu>();
        menu.AddComponent<SceneLoader>();
    }

    private static void BuildMaskSelect()
    {
        BuildMask();
        // One button, shared by all three selectors.
        var startButton = new GameObject("StartButton").AddComponent<Button>();
        foreach (var type in Enum.GetValues<MaskComponent.Type>())
        {
            var selector = new GameObject(type + "Selector").AddComponent<MaskSelector>();
            selector.type = type;
            // All three UI components sit on the selector's own object; GetComponent<Image> would
            // only return the first Image, so each field is wired directly, as the inspector
            // would.
            selector.componentImage = selector.gameObject.AddComponent<Image>();
            selector.lockImage = selector.gameObject.AddComponent<Image>();
            selector.text = selector.gameObject.AddComponent<TMP_Text>();
            selector.startButton = startButton;
        }
        BuildMenu();
    }

    private static void BuildLevel()
    {
        new GameObject("ConversationManager").AddComponent<ConversationManager>();
        new GameObject("FlagManager").AddComponent<FlagManager>();
        var player = BuildMask();
        var input = player.AddComponent<PlayerInputHandler>();
        // Two SpriteRenderers on one object; walk starts disabled, so the player shows as idle
        // until it moves.
        input.rb = player.AddComponent<Rigidbody2D>();
        input.walk_anim = player.AddComponent<SpriteRenderer>();
        input.walk_anim.enabled = false;
        input.idle_anim = player.AddComponent<SpriteRenderer>();
        input.interactionText = player.AddComponent<TextMeshPro>();

        var villager = new GameObject("Villager");
        villager.AddComponent<Collider2D>();
        var interactable = villager.AddComponent<Interactable>();
        interactable.interactionText = "Press interact to talk";
        var conversation = villager.AddComponent<NPCConversation>();
        // Conditions "kind" and "scary" match the part attributes; "metVillager" is the flag set
        // by the second listener below.
        conversation.lines.AddRange([("Hello, stranger.", null), ("What kind eyes you have.", "kind"),
            ("Eek, what a scary face!", "scary"), ("Back again?", "metVillager"), ("Farewell.", null)]);
        interactable.onInteract = new UnityEvent();
        // Listeners run in the order they were added, so the conversation starts before the flag
        // is set.
        interactable.onInteract.AddListener(() => ConversationManager.Instance.StartConversation(conversation));
        interactable.onInteract.AddListener(() => FlagManager.SetFlag("metVillager"));

        // The CutScene plays the conversation on its own object; the tests expect it to play on a
        // load until cutscenes are reset.
        var intro = new GameObject("Intro");
        intro.AddComponent<NPCConversation>().lines.Add(("Once upon a time, a mask was made.", null));
        intro.AddComponent<CutScene>();
        // Both scenes get a Menu, so "load" and "quit" work in either.
        BuildMenu();
    }
}

/*
 * xUnit tests that play the game through Game.Step and read back what it logged. The static
 * constructor registers the scenes and redirects the console into a buffer that Said empties; each
 * test starts in MaskSelect with that buffer cleared, and Dispose undoes selections, unlocks and
 * flags, which live in static state and PlayerPrefs. Enter and Talk press interact until
 * Game.Talking drops, so a test never sees a half-finished conversation.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Drives the game through the example host's scenes and commands. One class, so the tests run
/// one at a time on the engine's shared state; each leaves it as it found it.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Collects everything written to the console, Debug.Log lines included, for every test in the
    /// process.
    /// </summary>
    private static readonly StringWriter output = new StringWriter();

    static GameTests()
    {
        Game.Setup();
        Console.SetOut(output);
    }

    public GameTests()
    {
        SceneManager.LoadScene("MaskSelect");
        // Drops whatever loading wrote, so Said returns only this test's output.
        Said();
    }

    public void Dispose()
    {
        foreach (var type in new[] { "eye", "mouth", "head" })
            Game.Step($"next {type} -9");
        Game.Step("load MaskSelect");
        // Run after loading MaskSelect, so the unlocks stored in PlayerPrefs are cleared for the
        // next test.
        Game.Step("lockall");
        Game.Step("resetflags");
    }

    /// <summary>
    /// What Debug.Log wrote since the last call.
    /// </summary>
    private static string Said()
    {
        var said = output.ToString();
        // Clearing the buffer after reading makes each call return only the new output.
        output.GetStringBuilder().Clear();
        return said;
    }

    /// <summary>
    /// Runs the command, then presses interact until the conversation it started (a cutscene, say)
    /// has ended; returns the last screen.
    /// </summary>
    private static string Enter(string command = "load Level")
    {
        var screen = Game.Step(command);
        // Nine presses at most, so a conversation that never ends cannot hang the test.
        for (var i = 0; Game.Talking && i < 9; i++)
            screen = Game.Step("interact");
        return screen;
    }

    private static string Talk()
    {
        Said();
        Enter("interact");
        return Said();
    }

    [Fact]
    public void MaskSelectorStepsThroughPartsAndStartIsDisabledWhileOneIsLocked()
    {
        // Stepping back from None stays at None; with only None chosen, Start is enabled.
        Assert.Equal("Eye: None | Mouth: None | Head: None | Start enabled", Game.Step("next eye -1"));
        Assert.Equal("Eye: Round (locked) | Mouth: None | Head: None | Start disabled", Game.Step("next eye 1"));
        // Parts are listed in the order of Game's table, so index 1 is Round.
        var eyes = Game.Find<MaskManager>().components[MaskComponent.Type.Eye];
        Assert.Same(eyes[1].sprite, Game.Find<MaskSelector>().componentImage.sprite);
        Assert.Equal("Round", PlayerPrefs.GetString("selectedEye"));
        Game.Step("next mouth 1");
        // From Round, five steps stop at Slit, the last eye part.
        Assert.Equal("Eye: Slit (locked) | Mouth: Smile (locked) | Head: None | Start disabled", Game.Step("next eye 5"));
        Assert.Equal("Eye: None | Mouth: Smile (locked) | Head: None | Start disabled", Game.Step("next eye -2"));
        Assert.Equal("Eye: None | Mouth: None | Head: None | Start enabled", Game.Step("next mouth -1"));
    }

    [Fact]
    public void UnlockedPartsStayUnlockedAcrossLoadsAndLockAllKeepsNone()
    {
        Game.Step("unlock eye Round");
        Game.Step("unlock mouth Smile");
        Game.Step("unlock head Horns");
        Game.Step("load MaskSelect");
        var components = Game.Find<MaskManager>().components;
        Assert.Equal(new[] { true, true, false }, components[MaskComponent.Type.Eye].Select(c => c.unlocked));
        Assert.All(components[MaskComponent.Type.Mouth].Concat(components[MaskComponent.Type.Head]), c => Assert.True(c.unlocked));
        // The unlock is stored under a key built from type and name.
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCKED_Head_Horns", 0));

        var all = components.Values.SelectMany(c => c).ToList();
        Game.Step("unlockall");
        Assert.All(all, c => Assert.True(c.unlocked));
        Game.Step("lockall");
        // Only the None parts stay unlocked after lockall.
        Assert.All(all, c => Assert.Equal(c.name == "None", c.unlocked));
    }

    [Fact]
    public void ChosenPartsAreShownOnThePlayerInTheLevel()
    {
        Game.Step("unlockall");
        Game.Step("next eye 2");
        Game.Step("next head 1");
        // Step 2 on the eye picks Slit and step 1 on the head picks Horns; Enter also plays out
        // the intro cutscene.
        Assert.StartsWith("Player at (0, 0) wearing [Slit, Horns], idle", Enter("start"));
    }

    [Fact]
    public void ConversationLinesFollowTheChosenMask()
    {
        Game.Step("unlockall");
        Game.Step("next eye 1");
        Enter("start");
        Game.Step("enter Villager");
        var said = Talk();
        Assert.Contains("What kind eyes you have.", said);
        Assert.DoesNotContain("Eek, what a scary face!", said);

        var manager = Game.Find<MaskManager>();
        // Swaps the eye to Slit directly, without reloading the scene.
        manager.SelectedEyeComponent = manager.components[MaskComponent.Type.Eye][2];
        said = Talk();
        Assert.DoesNotContain("What kind eyes you have.", said);
        Assert.Contains("Eek, what a scary face!", said);
    }

    [Fact]
    public void StoryFlagMakesItsLineSaidUntilReset()
    {
        Enter();
        Game.Step("flag metVillager");
        Game.Step("enter Villager");
        Assert.Contains("Villager: Back again?", Talk());

        Game.Step("resetflags");
        Enter();
        Game.Step("enter Villager");
        Assert.DoesNotContain("Villager: Back again?", Talk());
    }

    [Fact]
    public void CutscenePlaysOnceUntilReset()
    {
        Enter();
        // The first Enter may or may not play the intro, depending on earlier tests; the reset
        // makes the next load play it for certain.
        Game.Step("resetcutscenes");
        Said();
        Enter();
        Assert.Contains("Intro: Once upon a time", Said());
        Enter();
        Assert.DoesNotContain("Intro:", Said());
    }

    [Fact]
    public void PlayerWalksBySpeedEachFrameButNotWhileTalking()
    {
        Enter();
        // One frame with input (1, 0) moves the player 0.2, so 0.2 per frame for a unit input.
        Assert.Equal("Player at (0.2, 0) wearing [], walking", Game.Step("move 1 0"));
        Assert.Equal("Player at (0.2, 0) wearing [], idle", Game.Step("move 0 0"));
        Assert.True(Game.Find<PlayerInputHandler>().idle_anim.enabled);
        Game.Step("move 1 0");
        Game.Step("enter Villager");
        Game.Step("interact");
        // The held input moved the player 0.4 to 0.6 on the "enter" frame; once talking, it stays
        // put and still shows walking.
        Assert.Equal("Player at (0.6, 0) wearing [], walking, talking", Game.Step("move 0 0"));
        Assert.StartsWith("Player at (0.6, 0) wearing [], idle", Enter("interact"));
    }

    [Fact]
    public void InteractingTalksToTheCharacterInFront()
    {
        Enter();
        Assert.Equal("Player at (0, 0) wearing [], idle | Press interact to talk", Game.Step("enter Villager"));
        Said();
        Assert.Equal("Player at (0, 0) wearing [], idle, talking", Game.Step("interact"));
        Assert.Contains("Villager: Hello, stranger.", Said());
        // Enter keeps pressing interact until the conversation ends, after which the prompt shows
        // again.
        Assert.Equal("Player at (0, 0) wearing [], idle | Press interact to talk", Enter("interact"));
        Assert.Contains("Villager: Farewell.", Said());
        Assert.Equal("Player at (0, 0) wearing [], idle", Game.Step("exit Villager"));
    }

    [Fact]
    public void SceneLoaderLoadsTheNamedScene()
    {
        Assert.StartsWith("Player at", Enter());
        Assert.StartsWith("Eye: None", Game.Step("load MaskSelect"));
    }

    [Fact]
    public void QuitRaisesQuitting()
    {
        Game.Step("quit");
        Assert.True(Game.Quit);
        // Game.Quit is static, so it is put back for the tests that follow.
        Game.Quit = false;
    }
}

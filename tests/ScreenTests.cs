/*
 * Drives the game's scenes with TestWorld's Do commands and its frame loop, checking what screens
 * show and where input takes the player. The constructor captures console output and builds a
 * fresh engine. Dispose waits for the server connections to go idle before quitting, then stops
 * any ServerStub and restores stdout. Tests assert on logged text through the captured writer.
 * StartWithServerUser saves a server user with one player and one unsent mini log, then restarts
 * the game so that the startup sync can be watched.
 */
using System;
using System.IO;
using GraphoGame;
using GraphoGame.connection;
using GraphoGame.files;
using GraphoGame.levelselector;
using GraphoGame.player;
using GraphoGame.playercreation;
using GraphoGame.playerselector;
using GraphoGame.user;
using ServerStandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

public class ScreenTests : IDisposable
{
    /// <summary>
    /// Set only by StartWithServerUser; Dispose skips it when null.
    /// </summary>
    private ServerStub server;
    /// <summary>
    /// Collects all Console output so tests can look for lines such as the click sound or the
    /// missing sprite message.
    /// </summary>
    private readonly StringWriter console = new StringWriter();

    public ScreenTests()
    {
        // Output is redirected before anything else runs, so every line the test produces is
        // captured.
        Console.SetOut(console);
        Reset();
    }

    public void Dispose()
    {
        // Idle comes before Quit so no call in flight is cut; stdout is restored with AutoFlush so
        // later output isn't held in a buffer.
        Idle();
        EngineHost.Quit();
        server?.Dispose();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }

    // Waits for the server calls in flight, so that quitting doesn't cut one.
    private static void Idle()
    {
        // A connection that was never created is null and skipped; each other one is stepped until
        // IsProcessing is false, within Until's frame cap.
        foreach (GraphoServerConnection c in new GraphoServerConnection[] { AuthServer.Instance, GameServer.Instance, LogServer.Instance })
            if (c != null) Until(() => !c.IsProcessing);
    }

    // The stand-in, and a saved server user with a player and its unsent mini log.
    private void StartWithServerUser(GameID gameID)
    {
        // The out URL is discarded because StartServer has already put it in GAME_SERVER_URL.
        server = StartServer(out _);
        SaveServerUser(gameID);
        StartGame(gameID);
        // Bob is added and saved so that the user file holds a player whose mini log folder can be
        // looked up.
        UserHandler.Instance.CurrentUser.CurrentGroup.players.Add(new Player(7) { playerName = "Bob" });
        UserHandler.Instance.Save();
        // The file goes into the unsynced folder, the false variant, which the next start is
        // expected to upload and move to the synced one.
        File.WriteAllText(Path.Combine(DataStorage.Instance.GetMiniLogDir(FirstPlayer, false).FullName, "1.log"), "mini log");
        // Quit and Reset make a cold second start that reads the saved user and the pending log
        // from disk.
        EngineHost.Quit();
        EngineHost.Reset();
        StartGame(gameID);
    }

    /// <summary>
    /// Throws if the current group has no players.
    /// </summary>
    private static Player FirstPlayer => UserHandler.Instance.CurrentUser.CurrentGroup.players[0];

    private static GameObject Find(string path) => GameObject.Find(path);

    [Fact]
    public void StartLoadsTheGameIDAndSyncsAServerUserOrWarnsWhenTheServerIsDown()
    {
        StartWithServerUser(GameID.Ekapeli);
        Assert.Equal(GameID.Ekapeli, LaunchConfig.Instance.gameID);
        // The startup sync shows up as 1.log appearing in the synced folder, the true variant of
        // GetMiniLogDir.
        Until(() => File.Exists(Path.Combine(DataStorage.Instance.GetMiniLogDir(FirstPlayer, true).FullName, "1.log")));
        // Idle and two more frames let the selector settle before checking that no internet
        // warning was made.
        Idle();
        EngineHost.Frames(2);
        Assert.Null(Find("PlayerSelector/InternetWarning"));

        // With the server gone, a cold restart fails to load the profiles; the selector flags it
        // and one frame later shows InternetWarning.
        server.Dispose();
        EngineHost.Quit();
        EngineHost.Reset();
        StartGame(GameID.Ekapeli);
        Until(() => UnityEngine.Object.FindObjectOfType<PlayerSelector>().UnableToLoadPlayerProfilesFromServer);
        EngineHost.Frame();
        Assert.NotNull(Find("PlayerSelector/InternetWarning"));
    }

    [Fact]
    public void TitleLogoSpriteAndLinkButtonsLoadFromResourcesAndLogWhenAbsent()
    {
        StartGame();
        Assert.Equal("logo_wide", Find("PlayerSelector/Logo").GetComponent<Image>().sprite.name);
        Assert.NotNull(Find("PlayerSelector/Title/TitleSprite(Clone)/Image").GetComponent<Image>().sprite);
        Assert.NotNull(Find("PlayerSelector/Links/LinkButtons(Clone)/Website"));

        // The object is built inactive so filename is set before activation runs the component;
        // activating it then loads a missing sprite and logs.
        var go = new GameObject("Missing");
        go.SetActive(false);
        go.AddComponent<Image>();
        go.AddComponent<LoadTitleLogoSprite>().filename = "missing";
        go.SetActive(true);
        Assert.Contains("TitleSprite not found?!", console.ToString());
    }

    private static string Text(string path) => Find(path).GetComponent<TMP_Text>().text;
    private static bool On(string path) => Find(path).GetComponent<Toggle>().isOn;
    private static bool CanClick(string path) => Find(path).GetComponent<Button>().interactable;

    [Fact]
    public void NewPlayerFormMakesAPlayerThroughTheLanguageStepAvatarAndGroupDialog()
    {
        StartGame();
        // The name " Al " is rejected: the test expects red text and a disabled Create button.
        Do("load NewPlayer", "type NewPlayer/NameAndGender/Name  Al ");
        Assert.Equal(Color.red, Find("NewPlayer/NameAndGender/Name/Text").GetComponent<Text>().color);
        Assert.False(CanClick("NewPlayer/Create"));
        // Girl, Exclude and the PIN 1234 are set; the PIN label then shows it, and Clear removes
        // the label entirely.
        Do("type NewPlayer/NameAndGender/Name  Alice ", "click NewPlayer/NameAndGender/Gender/Girl",
            "click NewPlayer/NameAndGender/Exclude", "click NewPlayer/NameAndGender/PIN/Set",
            "type MenuManager/PlayerCodeDialog/Code 1234", "click MenuManager/PlayerCodeDialog/Apply");
        Assert.Equal("PIN: 1234", Text("NewPlayer/NameAndGender/PIN/Text"));
        Do("click NewPlayer/NameAndGender/PIN/Clear");
        Assert.Null(Find("NewPlayer/NameAndGender/PIN/Text"));
        // A second PIN, 42, is left in place, which is why the created player's passCode ends with
        // _42.
        Do("click NewPlayer/NameAndGender/PIN/Set", "type MenuManager/PlayerCodeDialog/Code 42", "click MenuManager/PlayerCodeDialog/Apply");

        // The current group is preselected on the first opening only.
        string group = "MenuManager/PlayerGroupAssignDialog/Groups/All players";
        Do("click NewPlayer/NameAndGender/Groups");
        Assert.True(On(group));
        // Clicking unticks the group, and reopening the dialog keeps it unticked instead of
        // preselecting again; the next click ticks it back before OK.
        Do("click " + group, "click NewPlayer/NameAndGender/Groups");
        Assert.False(On(group));
        Do("click " + group, "click MenuManager/PlayerGroupAssignDialog/OK");

        // Create moves to the language step and escape goes back to the name step, which must
        // still exist.
        Do("click NewPlayer/Create", "key escape");
        Assert.NotNull(Find("NewPlayer/NameAndGender"));
        // Picking so after ru leaves ru off, so the list holds one choice at a time.
        Do("click NewPlayer/Create", "click NewPlayer/Languages/List/ru", "click NewPlayer/Languages/List/so");
        Assert.False(On("NewPlayer/Languages/List/ru"));
        Do("click NewPlayer/Create");
        Assert.Equal("AvatarCustomization", Scene);
        // Back from avatar customization keeps the language choice, and Back from languages keeps
        // the name and gender; the three clicks below pass both steps and finish.
        Do("click AvatarCustomization/Back");
        Assert.True(On("NewPlayer/Languages/List/so"));
        Do("click NewPlayer/Back");
        Assert.Equal("Alice", Find("NewPlayer/NameAndGender/Name").GetComponent<InputField>().text);
        Assert.True(On("NewPlayer/NameAndGender/Gender/Girl"));
        Do("click NewPlayer/Create", "click NewPlayer/Create", "click AvatarCustomization/Done");

        Player alice = FirstPlayer;
        // Excluded comes from the Exclude click; the language is the last choice made, so.
        Assert.Equal(("Alice", Gender.girl, true, "so"), (alice.playerName, alice.gender, alice.excludedFromAnalysis, alice.ImmigrantContentLanguage));
        Assert.EndsWith("_42", alice.passCode);
        Assert.Equal("PlayerSelector", Scene);
        // A name already used, differing only in case, keeps Create disabled.
        Do("load NewPlayer", "type NewPlayer/NameAndGender/Name alice");
        Assert.False(CanClick("NewPlayer/Create"));
        Do("click NewPlayer/Exit");
        Assert.Equal("PlayerSelector", Scene);
    }

    [Fact]
    public void AdjustModeShowsOnlyTheLanguageStepAndStoresTheChoiceOnTheCurrentPlayer()
    {
        StartGame();
        // Bob is added in memory only; LoadUser further down proves the new language was saved.
        UserHandler.Instance.CurrentUser.CurrentGroup.players.Add(new Player(7) { playerName = "Bob", ImmigrantContentLanguage = "so" });
        Do("load PlayerSelector", "click PlayerSelector/Players/Bob");
        Assert.Equal("so", Text("LevelSelector/ContentLanguage"));
        Do("click LevelSelector/ChangeLanguage");
        // In adjust mode the name step and Back are absent; Create returns to LevelSelector and
        // sets both the player's and the selector's content language.
        Assert.Null(Find("NewPlayer/NameAndGender"));
        Assert.Null(Find("NewPlayer/Back"));
        Do("click NewPlayer/Languages/List/ru", "click NewPlayer/Create");
        Assert.Equal("LevelSelector", Scene);
        Assert.Equal(("ru", "ru"), (FirstPlayer.ImmigrantContentLanguage, BaseLevelSelector.ContentLanguage));
        UserHandler.LoadUser();
        Assert.Equal("ru", FirstPlayer.ImmigrantContentLanguage);

        // Leaving the adjust mode by its exit button ends it: the next pass makes a new player.
        Do("load LevelSelector", "click LevelSelector/ChangeLanguage", "click NewPlayer/Exit", "load NewPlayer",
            "type NewPlayer/NameAndGender/Name Carla", "click NewPlayer/Create", "click NewPlayer/Languages/List/so", "click NewPlayer/Create");
        // Carla's pass goes on to avatar customization while the first player still reads ru, so
        // the language choice no longer touched him.
        Assert.Equal(("AvatarCustomization", "ru"), (Scene, FirstPlayer.ImmigrantContentLanguage));
    }

    [Fact]
    public void ResearchCodeIsValidatedOnTheServerForServerUsersOnly()
    {
        StartWithServerUser(GameID.Debug_Android);
        // WRONG is not among the codes ServerStub was started with, so an error dialog is
        // expected, with input left enabled so it can be dismissed.
        Do("load NewPlayerResearch", "type NewPlayerResearch/NameAndGender/Name Carl", "type NewPlayerResearch/NameAndGender/ResearchCode/Code WRONG",
            "click NewPlayerResearch/Create");
        Until(() => Find("MenuManager/ErrorDialog"));
        Assert.True(GInput.inputEnabled);
        Do("click MenuManager/ErrorDialog/OK", "type NewPlayerResearch/NameAndGender/ResearchCode/Code CODE1", "click NewPlayerResearch/Create");
        // CODE1 is accepted, leads to avatar customization and is kept on newPlayer.
        Until(() => Scene == "AvatarCustomization");
        Assert.Equal("CODE1", BasePlayerCreationForm.newPlayer.ResearchCode);

        // After LogOut the user is no longer a server user, so the same wrong code passes without
        // a server check.
        UserHandler.Instance.LogOut();
        Do("load NewPlayerResearch", "type NewPlayerResearch/NameAndGender/Name Dora", "type NewPlayerResearch/NameAndGender/ResearchCode/Code WRONG",
            "click NewPlayerResearch/Create");
        Assert.Equal("AvatarCustomization", Scene);
    }

    [Fact]
    public void RobotFillsTheFormAndReachesAvatarCustomization()
    {
        // With robot set, PlayerSelectorRobot is expected to fill the form with a robot_ name and
        // exclusion from analysis.
        StartGame(GameID.Ekapeli, true);
        Until(() => Scene == "AvatarCustomization");
        Assert.StartsWith("robot_", PlayerSelectorRobot.selectPlayerName);
        Assert.Equal((PlayerSelectorRobot.selectPlayerName, true), (BasePlayerCreationForm.newPlayer.playerName, BasePlayerCreationForm.newPlayer.excludedFromAnalysis));
    }

    [Fact]
    public void EscapeClicksTheExitButtonWithTheClickSound()
    {
        StartGame();
        // Escape on the new player form returns to PlayerSelector and logs the click sound, as the
        // exit button does.
        Do("load NewPlayer", "key escape");
        Assert.Equal("PlayerSelector", Scene);
        Assert.Contains("Sound: click", console.ToString());
    }
}

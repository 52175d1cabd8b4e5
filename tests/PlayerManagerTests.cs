using System;
using System.Linq;
using GraphoGame;
using GraphoGame.player;
using GraphoGame.player.alerts;
using GraphoGame.ui.menus;
using GraphoGame.user;
using Prime31.GoKitLite;
using ServerStandIn;
using TMPro;
using UnityEngine;
using Xunit;
using static TestWorld;

public class PlayerManagerTests : IDisposable
{
    private ServerStub server;

    public void Dispose()
    {
        EngineHost.Quit();
        server?.Dispose();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
    }

    // Aino: letters on two days, B mostly wrong; Bertta: one right answer weeks ago; Cecilia: no logs.
    private void Open(GameID gameID, bool serverUser = false)
    {
        Reset();
        if (serverUser)
        {
            server = StartServer(out _);
            SaveServerUser(gameID);
        }
        StartGame(gameID);
        // Noon three days ago keeps the two days of play on two separate calendar dates.
        DateTime day = DateTime.Today.AddDays(-3).AddHours(12);
        Player aino = MiniLogs.NewPlayer("Aino");
        // The number after the time counts as seconds of play: Aino's 900 + 600 = 1500 s shows as
        // "25 min".
        MiniLogs.Write(aino, day, 900, "Practice", "A", "A", "A", "B:D", "B:D", "B");
        MiniLogs.Write(aino, day.AddDays(1), 600, "Practice", "kala");
        MiniLogs.Write(MiniLogs.NewPlayer("Bertta"), day.AddDays(-20), 300, "Practice", "A");
        MiniLogs.NewPlayer("Cecilia");
        Do("load PlayerManager");
        // The cards appear over frames, so the test waits until all three cards exist.
        Until(() => Order().Length == 3);
    }

    private static GameObject Find(string path) => GameObject.Find("PlayerManager/" + path);
    private static PlayerManagerElement Card(string name) => Find("Cards/" + name).GetComponent<PlayerManagerElement>();
    /// <summary>
    /// Card names are read in the order of the children under Cards, which is the order on screen
    /// after sorting.
    /// </summary>
    private static string[] Order() => Find("Cards").transform.Cast<Transform>().Select(t => t.name).ToArray();

    [Fact]
    public void CardsShowTimesDatesProgressAndAlertLevelFromProvider()
    {
        Open(GameID.Ekapeli);
        PlayerManagerElement aino = Card("Aino");
        Assert.Equal("25 min", Find("Cards/Aino/PlayTime").GetComponent<TMP_Text>().text);
        Assert.Equal("10 min", aino.levelPlayTime.text);
        // Aino last played on day + 1, that is three days ago + 1 = two days ago.
        Assert.Equal(DateTime.Today.AddDays(-2).ToString("d.M.yyyy"), aino.lastPlayedTimeStr);
        // All players were created during Open, so each one's creation date is today.
        Assert.Equal(DateTime.Today.ToString("d.M.yyyy"), aino.createdTimeStr);
        Assert.Equal("1 / 23", aino.progressText.text);
        Assert.Equal(PlayerAlertLevel.MediumAlert, aino.AlertLevel);
        Assert.Equal("alert_medium", Find("Cards/Aino/Alert").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("Never", Card("Cecilia").lastPlayedTimeStr);
        Assert.Equal(PlayerAlertLevel.NONE, Card("Cecilia").AlertLevel);

        // Each opening reads the mini logs written since the last.
        MiniLogs.Write(UserHandler.Instance.CurrentUser.CurrentGroup.players[0], DateTime.Now, 300, "Practice", "A");
        Do("load PlayerManager");
        Until(() => Order().Length == 3);
        Assert.Equal("30 min", Find("Cards/Aino/PlayTime").GetComponent<TMP_Text>().text);
        Assert.Equal(DateTime.Today.ToString("d.M.yyyy"), Card("Aino").lastPlayedTimeStr);
    }

    [Fact]
    public void SortButtonsOrderFlipAndShowOnlyTheirArrow()
    {
        Open(GameID.Ekapeli);
        // Ekapeli's provider has the correct-percentage sorting turned off, so no Correct sort
        // button is shown.
        Assert.Null(Find("Sort/Correct"));
        Open(GameID.Release_PC);
        Do("click PlayerManager/Sort/PlayTime");
        // A first click sorts by play time from most to least: Aino 1500 s, Bertta 300 s, Cecilia
        // none.
        Assert.Equal(new[] { "Aino", "Bertta", "Cecilia" }, Order());
        Assert.NotNull(Find("Sort/PlayTime/Down"));
        Do("click PlayerManager/Sort/PlayTime");
        Assert.Equal(new[] { "Cecilia", "Bertta", "Aino" }, Order());
        Assert.NotNull(Find("Sort/PlayTime/Up"));
        Do("click PlayerManager/Sort/Correct");
        Assert.Equal(new[] { "Bertta", "Aino", "Cecilia" }, Order());
        // Choosing another column removes the arrow from the column sorted before.
        Assert.Null(Find("Sort/PlayTime/Up"));
        Assert.NotNull(Find("Sort/Correct/Down"));
    }

    [Fact]
    public void CardClickExpandsWithRowsAndTapClosesTooltipFirst()
    {
        Open(GameID.Ekapeli);
        Do("click PlayerManager/Cards/Aino");
        GameObject card = Find("ExpandedCard");
        // Right after the click, the card is still scaling up.
        Assert.InRange(card.transform.localScale.x, 0.2f, 0.99f);
        Assert.NotNull(Find("Dimmer"));
        string shown = Host.Show();
        Assert.Contains("Plot/Bar(Clone)/Value: \"15\"", shown);
        Assert.Contains("LetterMistakeAlert(Clone)/Letters: \"B\"", shown);
        Assert.Contains("LetterMistakeAlert(Clone)/Icon: image alert_medium", shown);

        Do("wait 30", "click PlayerManager/ExpandedCard/Scroll/Content/LetterLearningGraph(Clone)/Plot/Bar(Clone)");
        Assert.True(Tooltip.TooltipActive);
        // While a tooltip is open, the first tap on the card only closes the tooltip; a second tap
        // closes the card.
        Do("click PlayerManager/ExpandedCard");
        Assert.False(Tooltip.TooltipActive);
        Assert.True(card.activeSelf);
        Do("click PlayerManager/ExpandedCard");
        Assert.Null(Find("Dimmer"));
        // The dimmer goes at once, but the card only turns inactive after it has closed over later
        // frames.
        Until(() => !card.activeSelf);

        Do("click PlayerManager/Cards/Cecilia");
        shown = Host.Show();
        // Cecilia has no logs, so her card shows a text row with no alert and no graph.
        Assert.Contains("PlayerManagerTextRow(Clone)/Icon: image alert_none", shown);
        Assert.DoesNotContain("Plot", shown);
    }

    [Fact]
    public void LocalUserSetsPinInCodeDialogAtOnce()
    {
        Open(GameID.Release_PC);
        Do("click PlayerManager/Cards/Aino", "wait 30", "click PlayerManager/ExpandedCard/PIN", "type MenuManager/PlayerCodeDialog/Code 1234", "click MenuManager/PlayerCodeDialog/Apply");
        // Loading the user again from storage shows that the code was saved, not just shown.
        UserHandler.LoadUser();
        Assert.EndsWith("_1234", UserHandler.Instance.CurrentUser.CurrentGroup.players[0].passCode);
    }

    [Fact]
    public void ServerUserGetsCodeDialogOnlyAfterRightPassword()
    {
        Open(GameID.Debug_Android, true);
        Do("click PlayerManager/Cards/Aino", "wait 30", "click PlayerManager/ExpandedCard/PIN",
            "type MenuManager/PasswordChecker/Password wrong", "click MenuManager/PasswordChecker/OK");
        Until(() => GameObject.Find("MenuManager/PasswordChecker") == null);
        Do("wait 10");
        // After a wrong password the checker closes and no code dialog follows.
        Assert.Null(GameObject.Find("MenuManager/PlayerCodeDialog"));
        Do("click PlayerManager/ExpandedCard/PIN", "type MenuManager/PasswordChecker/Password secret", "click MenuManager/PasswordChecker/OK");
        Until(() => GameObject.Find("MenuManager/PlayerCodeDialog") != null);
    }

    [Fact]
    public void SettingsButtonOpensPlayerSettingsMenuForThatPlayer()
    {
        Open(GameID.Ekapeli);
        Do("click PlayerManager/Cards/Bertta", "wait 30", "click PlayerManager/ExpandedCard/Settings");
        Assert.Equal("Bertta", GameObject.Find("MenuManager/PlayerSettingsMenu").GetComponent<PlayerSettingsMenu>().CurrentPlayer.playerName);
    }

    [Fact]
    public void TextAlphaTweenFadesFromAlphaAtStartToEndOrByIt()
    {
        Open(GameID.Ekapeli);
        TMP_Text label = Find("SortLabel").GetComponent<TMP_Text>();
        Do("click PlayerManager/Sort/Name");
        Assert.InRange(label.color.a, 0.01f, 0.99f);
        Until(() => label.color.a == 1);

        // With true, -0.5 is taken relative to the alpha at start: 0.8 - 0.5 = 0.3 once the 0.1 s
        // tween is done.
        var relative = new TextAlphaTweenProperty(label.gameObject, -0.5f, true);
        label.color = new Color(0, 0, 0, 0.8f);
        GoKitLite.instance.propertyTween(relative, 0.1f);
        Do("wait 10");
        Assert.Equal(0.3f, label.color.a, 3);
    }
}

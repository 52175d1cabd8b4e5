using GraphoGame.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    static void RegisterPlayerManager()
    {
        SceneManager.RegisterScene("PlayerManager", PlayerManagerScene);
        Prefab("PlayerManagerCard", go => Card(go.AddComponent<PlayerManagerElement>(), true));
        Prefab("PlayerManagerStatRow", go => StatRow(go, true));
        Prefab("PlayerManagerTextRow", go => StatRow(go, false));
        Prefab("PlayerManagerHeading", go =>
        {
            UI.Tmp(go.transform, "Title", "");
            UI.Add<TouchTooltipTrigger>(go.transform, "Info");
        });
        Prefab("LetterLearningGraph", go =>
        {
            go.AddComponent<LayoutElement>().minHeight = 200;
            var graph = go.AddComponent<GraphRowBehaviour>();
            UI.Set(graph, "yNameText", UI.Tmp(go.transform, "YName", ""));
            UI.Set(graph, "yMaxText", UI.Tmp(go.transform, "YMax", ""));
            var plot = UI.Object(go.transform, "Plot").transform;
            UI.Set(graph, "plotArea", plot);
            UI.Set(graph, "barTemplate", GraphItem(plot, "Bar"));
            UI.Set(graph, "pointTemplate", GraphItem(plot, "Point"));
        });
        Prefab("LetterMistakeAlert", go =>
        {
            var alert = go.AddComponent<LetterMistakeAlertBehaviour>();
            UI.Set(alert, "icon", UI.Add<Image>(go.transform, "Icon"));
            alert.alertText = UI.Tmp(go.transform, "Text", "");
            alert.lettersText = UI.Tmp(go.transform, "Letters", "");
        });
        Prefab("PlayerSettingsMenu", go =>
        {
            var menu = go.AddComponent<PlayerSettingsMenu>();
            menu.titleText = UI.Tmp(go.transform, "Title", "");
            UI.Button(go.transform, "Close", "Close", menu.Close);
        });
        Prefab("PasswordChecker", go =>
        {
            var checker = go.AddComponent<PasswordChecker>();
            UI.Tmp(go.transform, "Info", Language.Get("passwordCheck_info"));
            checker.passwordField = UI.Input(go.transform, "Password", null);
            UI.Button(go.transform, "OK", "OK", checker.Check);
            UI.Button(go.transform, "Cancel", "Cancel", checker.Cancel);
        });
    }

    static void PlayerManagerScene()
    {
        var manager = new GameObject("PlayerManager").AddComponent<PlayerManager>();
        var root = manager.transform;
        manager.noWarningIcon = new Sprite { name = "alert_none" };
        manager.lowWarningIcon = new Sprite { name = "alert_low" };
        manager.mediumWarningIcon = new Sprite { name = "alert_medium" };
        manager.highWarningIcon = new Sprite { name = "alert_high" };

        var sorts = UI.Object(root, "Sort").transform;
        UI.Set(manager, "sorters", new[]
        {
            Sorter(manager, sorts, "Name", "name", PlayerManagerSort.SortField.PlayerName, 1),
            Sorter(manager, sorts, "PlayTime", "play time", PlayerManagerSort.SortField.PlayTime, -1),
            Sorter(manager, sorts, "Created", "created", PlayerManagerSort.SortField.CreationDate, -1),
            Sorter(manager, sorts, "LastPlayed", "last played", PlayerManagerSort.SortField.LastPlayedDate, -1),
            Sorter(manager, sorts, "Correct", "correct %", PlayerManagerSort.SortField.TotalCorrectPercentage, -1),
            Sorter(manager, sorts, "Alert", "alerts", PlayerManagerSort.SortField.AlertLevel, -1)
        });
        UI.Set(manager, "sortLabel", UI.Tmp(root, "SortLabel", ""));
        UI.Set(manager, "cardPrefab", Resources.Load<GameObject>("PlayerManagerCard").GetComponent<PlayerManagerElement>());
        UI.Set(manager, "cardArea", UI.Object(root, "Cards").transform);
        manager.exitButton = UI.Button(root, "Exit", "Exit", () => manager.ExitModule()).gameObject;
        manager.exitButton.AddComponent<ClickOnEsc>();

        var dimmer = UI.Add<Image>(root, "Dimmer");
        dimmer.color = new Color(0, 0, 0, 0.5f);
        dimmer.sprite = new Sprite { name = "dim" };
        dimmer.gameObject.SetActive(false);
        UI.Set(manager, "dimmer", dimmer.gameObject);

        var expanded = UI.Object(root, "ExpandedCard", false).AddComponent<PlayerManagerExpandedElement>();
        Card(expanded, false);
        expanded.gameObject.AddComponent<ClickOnEsc>();
        var scroll = UI.Object(expanded.transform, "Scroll").transform;
        UI.Set(expanded, "scrollArea", scroll);
        UI.Set(expanded, "statAreaContent", UI.Object(scroll, "Content").transform);
        UI.Set(expanded, "statRowPrefab", Resources.Load<GameObject>("PlayerManagerStatRow"));
        UI.Set(expanded, "textRowPrefab", Resources.Load<GameObject>("PlayerManagerTextRow"));
        UI.Set(expanded, "headingPrefab", Resources.Load<GameObject>("PlayerManagerHeading"));
        UI.Set(expanded, "pinButton", UI.Button(expanded.transform, "PIN", "Set PIN", expanded.SetPlayerPIN).gameObject);
        UI.Set(expanded, "playerSettingsButton", UI.Button(expanded.transform, "Settings", "Settings", expanded.OpenPlayerSettingsMenu).gameObject);
        UI.Set(manager, "expandedCard", expanded);

        var tooltip = UI.Add<Tooltip>(root, "Tooltip");
        var panel = UI.Object(tooltip.transform, "Panel");
        UI.Set(tooltip, "panel", panel);
        UI.Set(tooltip, "text", UI.Tmp(panel.transform, "Text", ""));
    }

    /// <summary>
    /// The parts a compact card shows; the expanded card copies some of them.
    /// </summary>
    static void Card(PlayerManagerElement card, bool compact)
    {
        var t = card.transform;
        card.gameObject.AddComponent<Button>();
        card.gameObject.AddComponent<Image>();
        card.gameObject.AddComponent<CanvasGroup>();
        UI.Set(card, "nameText", UI.Tmp(t, "Name", ""));
        card.icon = UI.Add<Image>(t, "Icon");
        card.contentLanguageText = UI.Tmp(t, "ContentLanguage", "");
        var bar = UI.Object(t, "Progress");
        UI.Set(card, "progressBar", bar);
        UI.Set(card, "progressFill", UI.Add<Image>(bar.transform, "Fill"));
        card.progressText = UI.Tmp(bar.transform, "Text", "");
        UI.Set(card, "alertIcon", UI.Add<Image>(t, "Alert"));
        if (compact)
        {
            UI.Set(card, "playTimeText", UI.Tmp(t, "PlayTime", ""));
            card.levelPlayTime = UI.Tmp(t, "LevelTime", "");
            UI.Set(card, "lastPlayedText", UI.Tmp(t, "LastPlayed", ""));
        }
    }

    static void StatRow(GameObject go, bool withValue)
    {
        var row = go.AddComponent<PlayerManagerStatRow>();
        row.icon = UI.Add<Image>(go.transform, "Icon");
        row.statName = UI.Tmp(go.transform, "Name", "");
        if (withValue) row.statValue = UI.Tmp(go.transform, "Value", "");
        row.tooltip = UI.Add<TouchTooltipTrigger>(go.transform, "Info");
    }

    static GameObject GraphItem(Transform plot, string name)
    {
        var item = UI.Add<Image>(plot, name).gameObject;
        item.AddComponent<TouchTooltipTrigger>();
        UI.Tmp(item.transform, "Value", "");
        item.SetActive(false);
        return item;
    }

    static PlayerManagerSort Sorter(PlayerManager manager, Transform parent, string name, string label, PlayerManagerSort.SortField field, int direction)
    {
        var sort = UI.Add<PlayerManagerSort>(parent, name);
        sort.manager = manager;
        sort.sortField = field;
        sort.defaultSortDirection = direction;
        sort.buttonText = UI.Tmp(sort.transform, "Label", label);
        sort.up = UI.Add<Image>(sort.transform, "Up");
        sort.up.sprite = new Sprite { name = "arrow_up" };
        sort.down = UI.Add<Image>(sort.transform, "Down");
        sort.down.sprite = new Sprite { name = "arrow_down" };
        sort.gameObject.AddComponent<Button>().onClick.AddListener(sort.Clicked);
        return sort;
    }
}

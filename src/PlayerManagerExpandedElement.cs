/*
 * Shows one player's card in expanded form. SetupExpandedCard copies state from a compact
 * PlayerManagerElement, then rebuilds a scrolling list of headings, stat rows, graphs and alert
 * rows from stored graph data and the game's PlayerStatsProvider. AnimateIn and AnimateOut run
 * scale, fade and position tweens through GoKitLite; isAnimating blocks a second close while one
 * runs, and the close tween's completion hands the card back to the manager. Nested row classes
 * let a stats provider describe rows as plain data, and the Add helpers turn each row into a
 * prefab instance under the stat area.
 */
using System;
using System.Collections.Generic;
using Prime31.GoKitLite;
using TMPro;
using GraphoGame.ui.menus;
using GraphoGame.player.alerts;
using GraphoGame.player.stats;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// PlayerManagerElement extension to make it look like expanded version
/// </summary>
public class PlayerManagerExpandedElement : PlayerManagerElement
{
    /// <summary>
    /// Length in seconds of the scale tween; fade and position take 0.9 and 0.8 of it, about 0.30 s
    /// and 0.27 s.
    /// </summary>
    private const float ANIM_DURATION = 0.333f;
    
    
    [SerializeField]
    [Header("Expanded card")]
    private Transform statAreaContent;

    [SerializeField]
    private RectTransform scrollArea;

    [SerializeField] 
    private GameObject statRowPrefab;

    [SerializeField] 
    private GameObject headingPrefab;

    [SerializeField]
    private GameObject textRowPrefab;

    [SerializeField]
    private GameObject pinButton;

    [SerializeField]
    private GameObject playerSettingsButton;

    /// <summary>
    /// Cards grow from and shrink to one fifth of full size.
    /// </summary>
    private static readonly Vector3 ANIM_SCALE = new Vector3(0.2f, 0.2f, 0.2f);

    private bool isAnimating;
    /// <summary>
    /// Saved by AnimateIn so AnimateOut can move the card back to where it came from.
    /// </summary>
    private Vector3 expandedFromPosition;
    
    // Animation IDs
    private int scaleTweenId = 0;
    /// <summary>
    /// Kept so OnDestroy can stop all three tweens.
    /// </summary>
    private int fadeTweenId = 0;
    private int positionTweenId = 0;
    
    /// <summary>
    /// A label and value row; SetupExpandedCard draws a row whose statValue is null as a heading
    /// instead.
    /// </summary>
    public class BasicStatRow
    {
        public string statName;
        public string statValue;
        public string tooltip;
		public Sprite icon;

        public BasicStatRow(string name, string value, string tooltip = null, Sprite icon = null)
        {
            statName = name;
            statValue = value;
            this.tooltip = tooltip;
			this.icon = icon;
        }
    }

    /// <summary>
    /// A graph row with null name and value; SetupExpandedCard checks for this type first, so it is
    /// never mistaken for a heading.
    /// </summary>
    public class GraphRow : BasicStatRow
    {
        public string prefabName;
        private GraphData graph;
        private float height;

        public GraphRow(string prefabName, GraphData graph, float height) : base(null, null)
        {
            this.prefabName = prefabName;
            this.graph = graph;
            this.height = height;
        }

        /// <summary>
        /// Loads the prefab by name from Resources on each call and returns null if it is missing.
        /// If the prefab lacks GraphRowBehaviour, the instance is still returned, unpopulated.
        /// </summary>
        public GameObject Instantiate()
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
		    
            if (prefab == null)
            {
                Debug.LogError("Failed to load graph prefab from resources: " + prefabName);
                return null;
            }

            GameObject go = UnityEngine.Object.Instantiate(prefab);
            GraphRowBehaviour graphRow = go.GetComponentInChildren<GraphRowBehaviour>();

            if (graphRow == null)
            {
                Debug.LogError("Graph prefab " + prefabName + " does not contain GraphRowBehaviour!");
            }
            else
            {
                graphRow.PopulateWithGraph(graph, height);
            }

            return go;
        }
    }

    /// <summary>
    /// A text alert; its level picks the icon and colour in SetupExpandedCard.
    /// </summary>
    public class AlertRow
    {
        public string alertText;
        public PlayerAlertLevel alertLevel;
        public DateTime timestamp;

        public AlertRow(string alertText, PlayerAlertLevel alertLevel, DateTime timestamp)
        {
            this.alertText = alertText;
            this.alertLevel = alertLevel;
            this.timestamp = timestamp;
        }
    }

    public class CustomAlertRow : AlertRow
    {
        public Alert alert;
        public string alertPrefabName;

        /// <summary>
        /// The alert's level and timestamp are read for the base constructor, so alert must not be
        /// null; the text is null because the prefab draws the alert.
        /// </summary>
        public CustomAlertRow(Alert alert, string alertPrefabName) : base(null, alert.AlertLevel, alert.Timestamp)
        {
            this.alert = alert;
            this.alertPrefabName = alertPrefabName;
        }

        /// <summary>
        /// Works like GraphRow.Instantiate and also passes on the icon and colour chosen from the
        /// alert level.
        /// </summary>
        public GameObject Instantiate(Sprite icon, Color iconColor)
        {
            GameObject prefab = Resources.Load<GameObject>(alertPrefabName);
		    
            if (prefab == null)
            {
                Debug.LogError("Failed to load alert prefab from resources: " + alertPrefabName);
                return null;
            }

            GameObject go = UnityEngine.Object.Instantiate(prefab);
            CustomAlertBehaviour alertBehaviour = go.GetComponentInChildren<CustomAlertBehaviour>();

            if (alertBehaviour == null)
            {
                Debug.LogError("Alert prefab " + alertPrefabName + " does not contain CustomAlertBehaviour derived script!");
            }
            else
            {
                alertBehaviour.PopulateWithAlert(alert);
                alertBehaviour.SetIcon(icon, iconColor);
            }

            return go;

        }
    }

    /// <summary>
    /// Left empty because SetupExpandedCard fills the card from the compact card's data.
    /// </summary>
    protected override void Awake()
    {
        //unity base.Awake calls OnEnable,...
    }

    protected override void OnDestroy()
    {
        // Each tween is stopped so none keeps running against this destroyed card.
        base.OnDestroy();

        //cancel tweens on object destroy
        if (GoKitLite.HasInstance)
        {
            GoKitLite.instance.stopTween(this.scaleTweenId);
            GoKitLite.instance.stopTween(this.fadeTweenId);
            GoKitLite.instance.stopTween(this.positionTweenId);
        }
    }

    /// <summary>
    /// Copies identity, icon, language, progress, alert level and manager from the compact card. It
    /// then appends rows in this order: basic info heading, play time, level time, an optional
    /// times graph, played and created dates. When a PlayerStatsProvider is set, its rows follow,
    /// then an alerts section.
    /// </summary>
    public void SetupExpandedCard(PlayerManager manager, PlayerManagerElement card)
    {
        this.manager = manager;
        this.playerRef = card.playerRef;
        this.playerName = card.playerName;
        this.SetID(card.playerID);

        icon.sprite = card.icon.sprite;
        icon.enabled = card.icon.enabled;
        contentLanguageText.text = card.contentLanguageText.text;

        pinButton.SetActive(GraphoGame.game.GameSettings.enablePinSetting);

        playerSettingsButton.SetActive(GraphoGame.ui.menus.PlayerSettingsMenu.HaveSettingsForPlayer(playerRef));
        
        Button button = GetComponent<Button>();
        // Clears listeners from an earlier setup so a click runs CardClicked once, not once per
        // setup.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate { CardClicked(false); });

        ProgressValue = card.ProgressValue;
        ProgressBarVisible = card.ProgressBarVisible;
        progressTextStr = card.progressTextStr;
        
        // An empty progress string hides the text; when the bar is hidden the text object is left
        // as it was.
        if (ProgressBarVisible && progressText != null)
        {
            if (String.IsNullOrEmpty(progressTextStr))
            {
                progressText.gameObject.SetActive(false);
            }
            else
            {
                progressText.text = progressTextStr;
                progressText.gameObject.SetActive(true);
            }
        }
        // Bottom offset is 28 without a progress bar and 95 with one, so the list ends above the
        // bars shown.
        if(!ProgressBarVisible)
        {
            // change scroll area position to full size since there is no progress bar
            Vector2 offset = scrollArea.offsetMin;
            offset.y = 28;              // height of bottom bar
            scrollArea.offsetMin = offset;
        }
        else
        {
            Vector2 offset = scrollArea.offsetMin;
            offset.y = 95;              // height of progress bar + height of bottom bar
            scrollArea.offsetMin = offset;
        }

        this.AlertLevel = card.AlertLevel;

        Image img = GetComponent<Image>();
        Color col = img.color;
        float col_hue, col_sat, col_lum;
        // Lightness goes up by 5% and is capped at 1, so 0.6 becomes 0.63 and 0.98 becomes 1.
        ColorExtensions.ToHSL(col, out col_hue, out col_sat, out col_lum);
        
        // Make expanded card ~incredibly flashy~ by a small amount
        img.color = ColorExtensions.HSLToColor(col_hue, col_sat, Mathf.Clamp01(col_lum * 1.05f));

        // Clear out the previous stats rows
        for (int i = statAreaContent.childCount - 1; i >= 0; i--)
        {
            // Counts down and destroys at once, so each index stays valid as childCount shrinks
            // and no old row lingers among the new ones.
            DestroyImmediate(statAreaContent.GetChild(i).gameObject);
        }

        AddStatHeading(Language.Get("playerManager_basicInfo"));

        // Basic stuff
        AddStatRow(Language.Get("playerManager_time"), GetPlayTimeString(card.playTimeValue));
        AddStatRow(Language.Get("playerManager_levelTime"), card.levelPlayTime.text);

        // Statistic showing time and reading level over a period of time
        GraphoGame.player.stats.GraphData graphData = GraphoGame.player.stats.ReadingLevelGraph.GetTimesGraphDataFromPlayer(card.playerRef);

        // No graph row unless at least two points are stored; the getter returns null when none
        // are stored.
        if (graphData != null && graphData.graphPoints.Count >= 2)
        {
            graphData.graphType = GraphoGame.player.stats.GraphData.GraphType.bars;
            graphData.yName = Language.Get("playerManager_minutesPlayed");
            
            GraphRow graphRow = new GraphRow("LetterLearningGraph", graphData, 0.5f);

            GameObject go = graphRow.Instantiate();
            // Halves the prefab's minimum height to match the 0.5 height passed to the graph.
            go.GetComponent<LayoutElement>().minHeight *= 0.5f;
            go.transform.SetParent(statAreaContent, false);
        }
        
        AddStatRow(Language.Get("playerManager_playedDate"), card.lastPlayedTimeStr);
        AddStatRow(Language.Get("playerManager_createdDate"), card.createdTimeStr);

        if (GraphoGame.game.GameSettings.PlayerStatsProvider != null)
        {
            List<BasicStatRow> statRows = GraphoGame.game.GameSettings.PlayerStatsProvider.GetBasicStatRows(card.playerRef);
            if (statRows != null)
            {
                for (int i = 0; i < statRows.Count; i++)
                {
                    BasicStatRow statRow = statRows[i];
                    // Checked before statValue, because a GraphRow's null statValue would
                    // otherwise turn it into a heading.
                    if (statRow is GraphRow)
                    {
                        GameObject go = ((GraphRow) statRow).Instantiate();
                        go.transform.SetParent(statAreaContent, false);
                    }
                    else if (statRow.statValue == null)
                    {
                        AddStatHeading(statRow.statName);
                    }
                    else
                    {
                        AddStatRow(statRow.statName, statRow.statValue, statRow.tooltip, statRow.icon);
                    }
                }
            }
            
            AddStatHeading(Language.Get("playerManager_alerts"));

            // With no alert level, one no-alerts row is shown and the provider is not asked for
            // alerts.
            if (AlertLevel == PlayerAlertLevel.NONE)
            {
                AddTextRow(Language.Get("playerManager_noAlerts"), null, manager.noWarningIcon, manager.noWarningIconColor);
                // PlayerStatsProvider shouldn't really return any alerts...
            }
            else
            {
                // Alerts
                List<AlertRow> alertRows = GraphoGame.game.GameSettings.PlayerStatsProvider.GetAlertRows(card.playerRef);
                if (alertRows != null)
                {
                    for (int i = 0; i < alertRows.Count; i++)
                    {
                        AlertRow alertRow = alertRows[i];

                        Color iconColor = Color.white;
                        Sprite sIcon;
                        // LowAlert and any unlisted level share the low-warning icon and colour.
                        switch (alertRow.alertLevel)
                        {
                            case PlayerAlertLevel.LowAlert:
                            default:
                                sIcon = manager.lowWarningIcon;
                                iconColor = manager.lowWarningIconColor;
                                break;
                            case PlayerAlertLevel.MediumAlert:
                                sIcon = manager.mediumWarningIcon;
                                iconColor = manager.mediumWarningIconColor;
                                break;
                            case PlayerAlertLevel.HighAlert:
                                sIcon = manager.highWarningIcon;
                                iconColor = manager.highWarningIconColor;
                                break;
                        }

                        // Custom alerts use their own prefab; all others become plain text rows.
                        if (alertRow is CustomAlertRow)
                        {
                            CustomAlertRow customAlert = (CustomAlertRow) alertRow;
                            AddCustomRow(customAlert, sIcon, iconColor);
                        }
                        else
                        {
                            AddTextRow(alertRow.alertText, null, sIcon, iconColor);
                        }
                    }
                }
            }
        }
    }

    public void CloseExpandedCard()
    {
        // Ignored while a tween runs or the card is inactive, so repeated clicks cannot start
        // overlapping close animations.
        if (isAnimating || !gameObject.activeSelf) return;

        MenuManager.Instance.HideTooltip();
        AnimateOut();
    }

    public void Scrolled()
    {
        MenuManager.Instance.HideTooltip();
    }

    /// <summary>
    /// Scale is set to one so scaleFrom grows the card from ANIM_SCALE with a Back ease-out
    /// overshoot. Only the scale tween, the longest, clears isAnimating. Zeroed offsets make the
    /// card fill its parent before it moves in from fromPos.
    /// </summary>
    public void AnimateIn(Vector3 fromPos)
    {
        isAnimating = true;
        expandedFromPosition = fromPos;
        this.transform.localScale = Vector3.one;
        GoKitLite.Tween tween = GoKitLite.instance.scaleFrom(this.transform, ANIM_DURATION, ANIM_SCALE).setEaseFunction(GoKitLiteEasing.Back.EaseOut);
        this.scaleTweenId = tween.getId();
        tween.setCompletionHandler(delegate(Transform t) { isAnimating = false; });
        
        // Set to 0 first so the fade runs from 0 up to 1.
        CanvasGroup.alpha = 0;
        var fader = new FloatTweenProperty(CanvasGroup, "alpha", 1, false);
        this.fadeTweenId = GoKitLite.instance.propertyTween(fader, ANIM_DURATION * 0.9f).setEaseFunction(GoKitLiteEasing.Cubic.EaseOut).getId();

        RectTransform rt = this.transform as RectTransform;
        rt.offsetMax = Vector2.zero;
        rt.offsetMin = Vector2.zero;
        this.positionTweenId = GoKitLite.instance.positionFrom(this.transform, ANIM_DURATION * 0.8f, fromPos).setEaseFunction(GoKitLiteEasing.Cubic.EaseOut).getId();
        
        manager.DimBackground();
    }

    public void AnimateOut()
    {
        isAnimating = true;
        this.transform.localScale = Vector3.one;
        GoKitLite.Tween tween = GoKitLite.instance.scaleTo(this.transform, ANIM_DURATION, ANIM_SCALE).setEaseFunction(GoKitLiteEasing.Cubic.EaseOut);
        this.scaleTweenId = tween.getId();
        // When the shrink ends, the flag is cleared and manager.ExpandCard gets null.
        tween.setCompletionHandler(delegate(Transform t) { isAnimating = false; manager.ExpandCard(null); });
        
        CanvasGroup.alpha = 1;
        var fader = new FloatTweenProperty(CanvasGroup, "alpha", 0, false);
        this.fadeTweenId = GoKitLite.instance.propertyTween(fader, ANIM_DURATION).setEaseFunction(GoKitLiteEasing.Cubic.EaseOut).getId();

        this.positionTweenId = GoKitLite.instance.positionTo(this.transform, ANIM_DURATION * 0.8f, expandedFromPosition).setEaseFunction(GoKitLiteEasing.Cubic.EaseOut).getId();
        
        // The background is restored when closing starts, not when the tween ends.
        manager.RestoreBackground();
    }

    private GameObject AddStatRow(string stat, string value, string tooltip = null, Sprite icon = null)
    {
        // Each row is appended under statAreaContent, so the order of Add calls is the order
        // shown.
        GameObject go = Instantiate(statRowPrefab);
        PlayerManagerStatRow row = go.GetComponent<PlayerManagerStatRow>();

        row.SetText(stat, value, icon);
        row.SetTooltip(tooltip);

        go.transform.SetParent(statAreaContent, false);
        return go;
    }

    private GameObject AddTextRow(string text, string tooltip = null, Sprite icon = null)
    {
        GameObject go = Instantiate(textRowPrefab);
        PlayerManagerStatRow row = go.GetComponent<PlayerManagerStatRow>();

        row.SetText(text, null, icon);
        row.SetTooltip(tooltip);

        go.transform.SetParent(statAreaContent, false);
        return go;
    }

    /// <summary>
    /// Overload used for alerts; it also tints the icon.
    /// </summary>
    private GameObject AddTextRow(string text, string tooltip, Sprite icon, Color iconColor)
    {
        GameObject go = Instantiate(textRowPrefab);
        PlayerManagerStatRow row = go.GetComponent<PlayerManagerStatRow>();

        row.SetText(text, null, icon);
        row.SetIconColor(iconColor);
        row.SetTooltip(tooltip);

        go.transform.SetParent(statAreaContent, false);
        return go;
    }

    private GameObject AddCustomRow(CustomAlertRow customAlert, Sprite icon, Color iconColor)
    {
        GameObject go = customAlert.Instantiate(icon, iconColor);
        go.transform.SetParent(statAreaContent, false);
        return go;
    }

    private GameObject AddStatHeading(string title, string tooltip = null)
    {
        // The heading's tooltip trigger is shown only when tooltip text is given and hidden
        // otherwise.
        GameObject go = Instantiate(this.headingPrefab);
        go.GetComponentInChildren<TMP_Text>().text = title;

        TouchTooltipTrigger tooltipTrigger = go.GetComponentInChildren<TouchTooltipTrigger>();
        if (tooltip != null && tooltipTrigger != null)
        {
            tooltipTrigger.tooltipText = tooltip;
            tooltipTrigger.gameObject.SetActive(true);
        }
        else if (tooltip == null && tooltipTrigger != null)
            tooltipTrigger.gameObject.SetActive(false);

        go.transform.SetParent(statAreaContent, false);
        return go;
    }

    /// <summary>
    /// Replaces the compact card's click: while a tooltip is open, a click only closes the tooltip;
    /// the next click closes the card.
    /// </summary>
    protected override void CardClicked(bool forceExpand)
    {
        if (Tooltip.TooltipActive)
        {
            MenuManager.Instance.HideTooltip();
        }
        else
        {
            CloseExpandedCard();
        }
    }

    public void OpenPlayerSettingsMenu()
    {
        if (playerRef == null)
        {
            Debug.LogError("No player ref??");
            return;
        }
        // Once the settings menu is switched in, the callback gives it this card's player.
        MenuManager.Instance.SwitchMenu("PlayerSettingsMenu", delegate(GameObject menu)
        {
            PlayerSettingsMenu menuComp = menu.GetComponent<PlayerSettingsMenu>();
            menuComp.CurrentPlayer = playerRef;
        });
    }

    public void SetPlayerPIN()
    {
        if (playerRef == null)
        {
            Debug.LogError("No player ref??");
            return;
        }
        // Local users set the PIN at once; other users must first pass the password check, and any
        // result other than SUCCESS does nothing.
        if (GraphoGame.user.UserHandler.Instance.CurrentUser.isLocal)
        {
            GameModule.FindModule<PlayerManager>().SetPlayerPIN(playerRef);
        }
        else
        {
            PasswordChecker.PasswordCheck(delegate(PasswordChecker.PasswordResult pwResult)
            {
                if (pwResult == PasswordChecker.PasswordResult.SUCCESS)
                {
                    GameModule.FindModule<PlayerManager>().SetPlayerPIN(playerRef);
                }
            }, null);
        }
    }
}

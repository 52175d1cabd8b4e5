/*
 * Shows one card of the player manager. Fill copies a player's saved progress overview into the
 * card's texts and sort-key fields, plus main progress and alert level where the stats provider
 * supports them. PlayerManager's Sort reads those fields. A click either closes an open tooltip or
 * asks the manager to expand this card, and subclasses can override the click and destroy
 * handling.
 */
using System;
using GraphoGame.game;
using GraphoGame.player;
using GraphoGame.player.alerts;
using GraphoGame.player.stats;
using GraphoGame.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player's card in the player manager list. A click asks the manager to expand it.
/// </summary>
public class PlayerManagerElement : MonoBehaviour
{
    public PlayerManager manager;
    public Player playerRef;

    public Image icon;
    public TMP_Text contentLanguageText;
    public TMP_Text progressText;
    public TMP_Text levelPlayTime;

    [SerializeField]
    private TMP_Text nameText;

    [SerializeField]
    private TMP_Text playTimeText;

    [SerializeField]
    private TMP_Text lastPlayedText;

    [SerializeField]
    private GameObject progressBar;

    [SerializeField]
    private Image progressFill;

    [SerializeField]
    private Image alertIcon;

    public string progressTextStr;
    public float playTimeValue;
    public string lastPlayedTimeStr;
    public string createdTimeStr;

    // Sort keys
    public DateTime createdTime;
    public DateTime lastPlayedTime;
    public float correctPercentage;

    public long playerID { get; private set; }

    /// <summary>
    /// The name lives in the text object itself, so the name sort key is whatever the card shows.
    /// </summary>
    public string playerName
    {
        get { return nameText.text; }
        set { nameText.text = value; }
    }

    public float ProgressValue
    {
        get { return progressFill.fillAmount; }
        // Unity clamps fillAmount to 0..1, so a provider value outside that range shows as an
        // empty or full bar.
        set { progressFill.fillAmount = value; }
    }

    public bool ProgressBarVisible
    {
        get { return progressBar.activeSelf; }
        set { progressBar.SetActive(value); }
    }

    private PlayerAlertLevel alertLevel;
    public PlayerAlertLevel AlertLevel
    {
        get { return alertLevel; }
        set
        {
            alertLevel = value;
            // Needs manager set, because the icons come from it. Any level not named here gets the
            // low warning icon and colour.
            switch (value)
            {
                case PlayerAlertLevel.NONE:
                    alertIcon.sprite = manager.noWarningIcon;
                    alertIcon.color = manager.noWarningIconColor;
                    break;
                case PlayerAlertLevel.MediumAlert:
                    alertIcon.sprite = manager.mediumWarningIcon;
                    alertIcon.color = manager.mediumWarningIconColor;
                    break;
                case PlayerAlertLevel.HighAlert:
                    alertIcon.sprite = manager.highWarningIcon;
                    alertIcon.color = manager.highWarningIconColor;
                    break;
                default:
                    alertIcon.sprite = manager.lowWarningIcon;
                    alertIcon.color = manager.lowWarningIconColor;
                    break;
            }
        }
    }

    public CanvasGroup CanvasGroup
    {
        // Looked up on each read; null if the card has no CanvasGroup.
        get { return GetComponent<CanvasGroup>(); }
    }

    protected virtual void Awake()
    {
        // A plain click never forces expansion; a subclass can call CardClicked(true).
        GetComponent<Button>().onClick.AddListener(delegate { CardClicked(false); });
    }

    protected virtual void OnDestroy()
    {
    }

    public void SetID(long id)
    {
        playerID = id;
    }

    /// <summary>
    /// Fills the card from the player's saved progress and the GameID's stats provider, if any.
    /// </summary>
    public void Fill(Player player)
    {
        ProgressOverview overview = player.progressOverview;
        IPlayerStatsProvider provider = GameSettings.PlayerStatsProvider;

        playerRef = player;
        playerName = player.playerName;
        SetID(player.playerID);
        contentLanguageText.text = player.ImmigrantContentLanguage;

        playTimeValue = overview.totalPlayTime;
        playTimeText.text = GetPlayTimeString(playTimeValue);
        // The level line shows the overview's lastDayLevelTime in the same minutes format.
        levelPlayTime.text = GetPlayTimeString(overview.lastDayLevelTime);

        createdTime = overview.createdDate;
        createdTimeStr = DateString(createdTime);
        lastPlayedTime = overview.lastPlayedDate;
        lastPlayedTimeStr = DateString(lastPlayedTime);
        lastPlayedText.text = lastPlayedTimeStr;
        correctPercentage = overview.totalCorrectPercentage;

        // Without a provider, or with one that lacks main progress, the bar stays hidden and the
        // progress fill and texts are left as they were.
        ProgressBarVisible = provider != null && provider.SupportsPlayerMainProgress();
        if (ProgressBarVisible)
        {
            ProgressValue = provider.GetPlayerMainProgress(player);
            progressTextStr = provider.GetPlayerMainProgressText(player);
            progressText.text = progressTextStr;
        }

        // Without alert support the card shows the no-warning icon.
        AlertLevel = provider != null && provider.SupportsAlerts() ? provider.GetPlayerAlertLevel(player) : PlayerAlertLevel.NONE;
    }

    public static string GetPlayTimeString(float seconds)
    {
        // Seconds are cut down to whole minutes. 59.9 gives "0 min", and 3725 gives 62 minutes,
        // shown as "1 h 2 min".
        int minutes = (int)(seconds / 60);
        if (minutes < 60)
            return minutes + " min";
        return minutes / 60 + " h " + minutes % 60 + " min";
    }

    private static string DateString(DateTime date)
    {
        // DateTime.MinValue, the default of an unset DateTime, shows the "never" text. Other dates
        // print as day.month.year without leading zeros.
        return date == DateTime.MinValue ? Language.Get("playerManager_never") : date.ToString("d.M.yyyy");
    }

    /// <summary>
    /// A tap while a tooltip is open only closes the tooltip, unless forceExpand is set.
    /// </summary>
    protected virtual void CardClicked(bool forceExpand)
    {
        // While a tooltip is open, a tap only closes it, so a tap meant to dismiss the tooltip
        // doesn't open the card.
        if (Tooltip.TooltipActive && !forceExpand)
        {
            MenuManager.Instance.HideTooltip();
        }
        else
        {
            manager.ExpandCard(this);
        }
    }
}

/*
 * Builds one card per player of the current user's current group; when a stats provider exists,
 * each card is filled after that player's stats update. Sort reorders the cards list and their
 * sibling order by one sorter's field and fades in a label. ExpandCard and the dimmer methods
 * drive the single expanded card, and SetPlayerPIN stores a PIN chosen in the code dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GraphoGame.game;
using GraphoGame.player;
using GraphoGame.player.stats;
using GraphoGame.ui.menus;
using GraphoGame.user;
using Prime31.GoKitLite;
using TMPro;
using UnityEngine;

/// <summary>
/// The teacher's view of the current group: a card per player, sort buttons, and one expanded
/// card over a dimmed background.
/// </summary>
public class PlayerManager : GameModule
{
    [Header("Alert icons")]
    public Sprite noWarningIcon;
    public Color noWarningIconColor = Color.green;
    public Sprite lowWarningIcon;
    public Color lowWarningIconColor = Color.yellow;
    public Sprite mediumWarningIcon;
    public Color mediumWarningIconColor = new Color(1f, 0.5f, 0f);
    public Sprite highWarningIcon;
    public Color highWarningIconColor = Color.red;

    [SerializeField]
    private PlayerManagerElement cardPrefab;

    [SerializeField]
    private Transform cardArea;

    [SerializeField]
    private PlayerManagerExpandedElement expandedCard;

    [SerializeField]
    private GameObject dimmer;

    [SerializeField]
    private PlayerManagerSort[] sorters;

    [SerializeField]
    private TMP_Text sortLabel;

    /// <summary>
    /// Kept in the order of the last sort; cards added later go to the end until the next sort.
    /// </summary>
    private List<PlayerManagerElement> cards = new List<PlayerManagerElement>();
    private int labelTweenId;

    void Start()
    {
        IPlayerStatsProvider provider = GameSettings.PlayerStatsProvider;
        foreach (PlayerManagerSort sorter in sorters)
        {
            // The correct-percentage sorter is shown only when a provider exists and asks for it.
            if (sorter.sortField == PlayerManagerSort.SortField.TotalCorrectPercentage)
                sorter.gameObject.SetActive(provider != null && provider.showCorrectPercentageSorting);
        }

        // With a provider, each card is added in that player's stats callback, so the cards list
        // follows the order in which the callbacks run.
        foreach (Player player in UserHandler.Instance.CurrentUser.CurrentGroup.players)
        {
            // A failed stats update still shows the card, filled from what the player has saved.
            if (provider == null)
                AddCard(player);
            else
                provider.UpdatePlayerStatsIfRequired(player, delegate { AddCard(player); }, true);
        }
    }

    private void AddCard(Player player)
    {
        PlayerManagerElement card = Instantiate(cardPrefab, cardArea);
        card.name = player.playerName;
        // manager must be set before Fill, because Fill sets AlertLevel, whose setter takes its
        // icons from the manager.
        card.manager = this;
        card.Fill(player);
        cards.Add(card);
    }

    void OnDestroy()
    {
        // HasInstance is checked first, so that destroying this menu does not go through
        // GoKitLite.instance when no tween object exists.
        if (GoKitLite.HasInstance)
            GoKitLite.instance.stopTween(labelTweenId);
    }

    /// <summary>
    /// Orders the cards by the sorter's field, ascending for direction 1, and shows the arrows of
    /// the clicked sorter only. The label fades in as the "sorted by" text.
    /// </summary>
    public void Sort(PlayerManagerSort sorter, int direction, string label)
    {
        Func<PlayerManagerElement, IComparable> key;
        // Each field gives an IComparable key; any field not listed sorts by the lower-case name.
        switch (sorter.sortField)
        {
            case PlayerManagerSort.SortField.PlayTime:
                key = c => c.playTimeValue;
                break;
            case PlayerManagerSort.SortField.CreationDate:
                key = c => c.createdTime;
                break;
            case PlayerManagerSort.SortField.LastPlayedDate:
                key = c => c.lastPlayedTime;
                break;
            case PlayerManagerSort.SortField.TotalCorrectPercentage:
                key = c => c.correctPercentage;
                break;
            case PlayerManagerSort.SortField.AlertLevel:
                key = c => c.AlertLevel;
                break;
            default:
                key = c => c.playerName.ToLowerInvariant();
                break;
        }
        // A negative direction sorts descending and any other ascending. OrderBy is stable, so
        // cards with equal keys keep their previous order.
        cards = (direction < 0 ? cards.OrderByDescending(key) : cards.OrderBy(key)).ToList();
        for (int i = 0; i < cards.Count; i++)
        {
            // The transforms are moved to match the new list, so the hierarchy shows the sorted
            // order.
            cards[i].transform.SetSiblingIndex(i);
        }

        foreach (PlayerManagerSort s in sorters)
        {
            // Only the clicked sorter keeps a direction; every other one gets 0.
            s.SetSortValue(s == sorter ? direction : 0);
        }

        sortLabel.text = string.Format(Language.Get("playerManager_sortedBy"), label);
        // The label jumps to transparent, and any earlier fade is stopped so that two tweens don't
        // set its alpha at once. The new fade reaches full alpha in 0.5 seconds.
        sortLabel.gameObject.GetTextAlphaSetter()(0);
        GoKitLite.instance.stopTween(labelTweenId);
        labelTweenId = GoKitLite.instance.propertyTween(new TextAlphaTweenProperty(sortLabel.gameObject, 1), 0.5f).getId();
    }

    /// <summary>
    /// Null hides the expanded card; the card's AnimateOut calls this when it has shrunk.
    /// </summary>
    public void ExpandCard(PlayerManagerElement card)
    {
        if (card == null)
        {
            expandedCard.gameObject.SetActive(false);
            return;
        }
        // The expanded card is activated before it is set up, and it grows from the clicked card's
        // world position.
        expandedCard.gameObject.SetActive(true);
        expandedCard.SetupExpandedCard(this, card);
        expandedCard.AnimateIn(card.transform.position);
    }

    public void DimBackground()
    {
        dimmer.SetActive(true);
    }

    public void RestoreBackground()
    {
        dimmer.SetActive(false);
    }

    public void SetPlayerPIN(Player player)
    {
        MenuManager.Instance.SwitchMenu("PlayerCodeDialog", delegate(GameObject go)
        {
            PlayerCodeDialog codeDialog = go.GetComponent<PlayerCodeDialog>();
            // The dialog returns localPlayerID and the PIN joined by '_'. Player 42 with PIN 1234
            // gives "42_1234", which becomes passCode.
            codeDialog.Init(player.localPlayerID, Language.Get("choosePIN"));
            codeDialog.codeAppliedListener = delegate(string code)
            {
                // An empty code clears the PIN, as in the new player form.
                player.passCode = string.IsNullOrEmpty(code) ? null : code;
                player.ProgressChanged(DataChangeImportance.Normal);
            };
        });
    }
}

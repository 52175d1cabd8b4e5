/*
 * Base for player creation screens. It keeps a pending player and a group selection in static
 * state, so they survive the form being created again. It gives the form a temporary player ID,
 * refills the fields from a pending player on Start, and validates names as they are typed.
 * Subclasses build the Player in CreatePlayerData and drive the create button. CreatePlayer hides
 * the form, stores the result in newPlayer and moves on to avatar customization, recording this
 * form's scene as the previous module; in adjust mode it goes to the level selector for the
 * current player instead. ExitModule clears the static state and returns to the player selector.
 */
using GraphoGame.contentmanagement.scenemanagement;
using GraphoGame.player;
using GraphoGame.user;
using GraphoGame.ui.menus;
using GraphoGame.levelselector;
using GraphoGame.avatar.customization;
using GraphoGame.playerselector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GraphoGame;

namespace GraphoGame.playercreation
{
  public abstract class BasePlayerCreationForm : GameModule
  {
    private const string dateFormat = "dd.MM.yyyy";

    /// <summary>
    /// Static so a player built here is still present when the form is created again; Awake and
    /// Start read it to reuse its ID and refill the fields.
    /// </summary>
    public static Player newPlayer { get; set; }

    private static List<long> selectedGroupsForNewPlayer = new List<long>();
    /// <summary>
    /// Shared with NewPlayerAssignGroupsButton, which hands this same list to the group assignment
    /// dialog; Start clears it only when no player is pending.
    /// </summary>
    public static List<long> SelectedGroupsForNewPlayer { get { return selectedGroupsForNewPlayer; } }

    public static bool AdjustImmigrantContentLanguage { get; set; }

    /// <summary>
    /// Handed to the PIN dialog and used as the ID of the Player that subclasses build.
    /// </summary>
    public long tempID
    {
      get;
      private set;
    }

    [Header("BasePlayerCreationForm")]
    public InputField playerNameField;

    [SerializeField]
    protected PlayerPINForm pinForm;

    protected Text playerName;

    public Button createButton;
    public Toggle boyToggle, girlToggle;
    public Toggle excludeFromAnalysisToggle;

    protected bool nameOK;

    protected string playerPIN;

    protected abstract SceneName ModuleScene { get; }

    public abstract void CreatePlayerButtonClicked();

    protected abstract Player CreatePlayerData();

    public abstract void UpdateCreateButton();

    public void CreatePlayer()
    {
      if (gameObject)
      {
        gameObject.SetActive(false);
      }

      // In adjust mode a subclass may return null here, as NewPlayerForm does, because it only
      // edits the current player.
      newPlayer = CreatePlayerData();

      if (AdjustImmigrantContentLanguage)
      {
        // Adjust mode prepares content for the already existing current player, not for newPlayer.
        BaseLevelSelector.PrepareImmigrantContent(PlayerHandler.CurrentPlayer);
        BaseLevelSelector.StartLevelSelector();

        // Reset here and on exit so the adjust mode applies to a single pass through the form.
        AdjustImmigrantContentLanguage = false;
      }
      else
      {
        PlayerAvatarCustomization.SetPreviousModule(ModuleScene);
        Game.Instance.ActivateModule(SceneName.AvatarCustomization);
      }
    }

    /// <summary>
    /// A pending player's ID is kept so returning to the form does not produce a second identity;
    /// otherwise a unique temporary ID is requested while tempID is still 0.
    /// </summary>
    protected virtual void Awake()
    {
      if (newPlayer != null)
      {
        tempID = newPlayer.localPlayerID;
      }
      else if (tempID == 0)
      {
        tempID = PlayerHandler.GetUniqueTempPlayerID();
      }
    }

    private void Start()
    {
      if (newPlayer != null)
      {
        InitializeForm(newPlayer);
      }
      else
      {
        SelectedGroupsForNewPlayer.Clear();

        // A fresh form lets the group dialog preselect the current group.
        NewPlayerAssignGroupsButton.ShouldSelectCurrentGroup = true;
      }
    }

    protected virtual void InitializeForm(Player player)
    {
      playerNameField.text = newPlayer.playerName;

      Debug.Log("Gender was " + newPlayer.gender);
      boyToggle.isOn = newPlayer.gender == Gender.boy;
      girlToggle.isOn = newPlayer.gender == Gender.girl;
      excludeFromAnalysisToggle.isOn = newPlayer.excludedFromAnalysis;

      if (pinForm != null && newPlayer != null)
      {
        pinForm.playerPIN = newPlayer.passCode;
      }
    }

    public override bool ExitModule()
    {
      // Clearing the pending player and the adjust mode means the next visit opens an empty form.
      newPlayer = null;
      AdjustImmigrantContentLanguage = false;

      gameObject.SetActive(false);
      PlayerSelector.StartPlayerSelector();

      return true;
    }

    /// <summary>
    /// Names shorter than three characters fail; longer ones must not already exist in the current
    /// user's current group. Example: "Al" fails on length, and "Anna" fails only if the group
    /// already has an Anna.
    /// </summary>
    protected bool NameOK(string name)
    {
      if (name.Length >= 3)
      {
        return !UserHandler.Instance.CurrentUser.CurrentGroup.ContainsPlayerName(name);
      }

      return false;
    }

    public void CleanAndValidate()
    {
      string name = Player.CleanPlayerName(playerNameField.text);

      nameOK = NameOK(name);

      // Red flags only an invalid non-empty name; an empty field stays black even though nameOK is
      // false, so the button still stays disabled.
      if (!nameOK && name.Length > 0)
      {
        playerName.color = Color.red;
      }
      else
      {
        playerName.color = Color.black;
      }

      // Writing the cleaned text back keeps the field identical to the value that was validated.
      playerNameField.text = name;

      UpdateCreateButton();
    }
  }
}

/*
 * Research variant of the creation form that can also ask for a research code, shown when the
 * PlayerCreation settings request a player code. When the code is asked for, the create button
 * also needs a non-empty code. With servers in use and a non-local user, the code is validated
 * through the game server before CreatePlayer runs. Input is disabled while the call is pending
 * and re-enabled here only on failure. The built Player carries the research code whenever the
 * field exists.
 */
using GraphoGame.connection;
using GraphoGame.contentmanagement.scenemanagement;
using GraphoGame.player;
using GraphoGame.ui.menus;
using GraphoGame.user;
using GraphoGame;
using UnityEngine;
using UnityEngine.UI;

namespace GraphoGame.playercreation
{
  public class NewPlayerFormResearch : BasePlayerCreationForm
  {
    [Header("NewPlayerFormResearch")]
    public GameObject additionalInfoObject;
    [UnityEngine.Serialization.FormerlySerializedAs("additionalInfoField")]
    private InputField researchCodeField;

    protected override SceneName ModuleScene
    {
      get { return SceneName.NewPlayerResearch; }
    }

    protected override void InitializeForm(Player player)
    {
      base.InitializeForm(player);

      // The field is null when the code question is hidden, so no stored code is shown then.
      if (researchCodeField != null)
      {
        researchCodeField.text = player.ResearchCode;
      }
    }

    protected override void Awake()
    {
      base.Awake();

      this.playerName = this.playerNameField.textComponent;

      // Only show the optional additional info question if it should be visible.
      if (GraphoGame.game.GameSettings.PlayerCreation.askPlayerCode == true)
      {
        this.additionalInfoObject.gameObject.SetActive(true);
        // The field is only taken from the shown info object, so researchCodeField stays null when
        // the question is hidden, and every later check treats null as no code required.
        this.researchCodeField = this.additionalInfoObject.GetComponentInChildren<InputField>();
      }
      else
      {
        this.additionalInfoObject.SetActive(false);
      }
    }

    public override void UpdateCreateButton()
    {
      // Example: a valid name with the field present but empty disables the button, while with the
      // field null a valid name alone enables it.
      this.createButton.interactable = this.nameOK && (this.researchCodeField == null || this.researchCodeField.text.Length > 0);
    }

    public override void CreatePlayerButtonClicked()
    {
      this.ValidateAndCreate();
    }

    void ValidateAndCreate()
    {
      // Local users, server-less settings or a hidden field skip validation and create the player
      // directly.
      if (GraphoGame.game.GameSettings.PlayerCreation.askPlayerCode && this.researchCodeField != null && GraphoGame.game.GameSettings.useServers && !UserHandler.Instance.CurrentUser.isLocal)
      {
        GInput.inputEnabled = false;

        ProgressDialogUI.ShowProgressDialog("Validating player code...", true, false);
        GameServer.Instance.QueueNetworkCall(() =>
        {
          GameServer.Instance.ValidatePlayerCode(UserHandler.Instance.CurrentUser, this.researchCodeField.text, (result) =>
          {
            ProgressDialogUI.CloseProgressDialog();
            // Only the failure branch re-enables input; on success CreatePlayer hides the form and
            // moves on.
            if (result == GraphoStatusCode.OK)
            {
              CreatePlayer();
            }
            else
            {
              Debug.LogWarning("Failed to validate research code " + result);
              MenuManager.Instance.ShowErrorDialog("Error", Language.Get("invalidResearchCode", "Servers"), null);
              GInput.inputEnabled = true;
            }
          });
        }, 10d);
      }
      else
      {
        CreatePlayer();
      }
    }

    protected override Player CreatePlayerData()
    {
      var player = new Player(this.tempID);

      player.playerName = this.playerNameField.text;

      player.gender = this.boyToggle.isOn ? Gender.boy : Gender.girl;
      player.avatarSettings.Gender = player.gender;

      player.readOnly = true;
      player.excludedFromAnalysis = this.excludeFromAnalysisToggle.isOn;

      if (pinForm != null)
      {
        player.passCode = pinForm.playerPIN;
      }

      if (this.researchCodeField != null)
      {
        player.ResearchCode = this.researchCodeField.text;
      }

      return player;
    }
  }
}

/*
 * Standard new-player form. It becomes a two-step wizard when a content language asset can be
 * loaded from Resources: first name and gender, then a content language chosen from generated
 * toggles. currentFormState decides which group and which of the exit and back buttons are
 * visible, and what the create button requires. CreatePlayerButtonClicked either advances to the
 * language step or creates the player. In adjust mode the form opens straight on the language step
 * and hides the back button; instead of building a new Player, it writes the chosen language to
 * the current player. Escape on the language step goes back, except in adjust mode.
 */
using GraphoGame.contentmanagement.scenemanagement;
using GraphoGame.player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GraphoGame;

namespace GraphoGame.playercreation
{
  public class NewPlayerForm : BasePlayerCreationForm
  {
    [SerializeField]
    [Header("New Player Form")]
    private GameObject nameAndGenderGroup;

    [SerializeField]
    private GameObject backButton;

    [SerializeField]
    [Header("Content Languages")]
    private GameObject contentLanguageGroup;
    [SerializeField]
    private RectTransform languageGroupContents;
    [SerializeField]
    private GameObject languageButtonPrefab;

    /// <summary>
    /// Set only once language buttons have been built; it enables the second step and makes created
    /// players carry the chosen language.
    /// </summary>
    private bool immigrantVersion = false;

    private string selectedContentLanguage;

    protected override SceneName ModuleScene
    {
      get { return SceneName.NewPlayer; }
    }

    private ToggleGroup languageToggleGroup;

    private FormState currentFormState;

    private enum FormState
    {
      NameAndGender,
      SelectContentLanguage
    }

    protected override void Awake()
    {
      base.Awake();

      playerName = playerNameField.GetComponentInChildren<Text>();

      // Gives the name field focus automatically during robot batch runs on non-mobile platforms.
      if (!Game.IsMobile && RobotRunner.RobotBatchRunner.isRunning)
      {
        EventSystem.current.SetSelectedGameObject(playerNameField.gameObject);
        playerNameField.OnPointerClick(new PointerEventData(EventSystem.current));
      }

      // Removed again in OnDestroy so a destroyed form is no longer called on Escape.
      GInput.OnEscapePressedEvent += OnEscPressed;

      SwitchFormState(FormState.NameAndGender);

      // Awake finishes before Start, so the toggles built here already exist when Start calls
      // InitializeForm and looks them up by name.
      LoadImmigrantContentLanguages();
    }

    private void OnDestroy()
    {
      GInput.OnEscapePressedEvent -= OnEscPressed;
    }

    public override void UpdateCreateButton()
    {
      switch (currentFormState)
      {
        case FormState.NameAndGender:
          createButton.interactable = nameOK;
          break;

        case FormState.SelectContentLanguage:
          // In adjust mode no name is entered, so a selected language alone enables the button;
          // otherwise both a valid name and a language are needed.
          createButton.interactable = (nameOK || AdjustImmigrantContentLanguage) && !string.IsNullOrEmpty(selectedContentLanguage);
          break;
      }
    }

    protected override void InitializeForm(Player player)
    {
      base.InitializeForm(player);

      // Select the form state depending on whether there's already
      // saved content language information
      selectedContentLanguage = player.ImmigrantContentLanguage;

      if (!string.IsNullOrEmpty(selectedContentLanguage))
      {
        // Make sure the correct language is selected
        // (really only needed if we're adjusting
        // immigrant content language for the first time)
        languageToggleGroup.SetAllTogglesOff();
        // Buttons are named after their language code, so the match compares child names
        // case-insensitively; example: a saved "en" selects the child named "en" or "EN".
        for (int i = languageGroupContents.childCount - 1; i >= 0; i--)
        {
          GameObject go = languageGroupContents.GetChild(i).gameObject;
          if (go.name.EqualsIgnoreCase(selectedContentLanguage))
          {
            go.GetComponent<Toggle>().isOn = true;
            break;
          }
        }

        SwitchFormState(FormState.SelectContentLanguage);
      }
      else if (AdjustImmigrantContentLanguage)
      {
        SwitchFormState(FormState.SelectContentLanguage);
      }
    }

    /// <summary>
    /// In adjust mode the current player is edited and saved via ProgressChanged, and CreatePlayer
    /// then goes to the level selector, which works on the current player.
    /// </summary>
    protected override Player CreatePlayerData()
    {
      if (AdjustImmigrantContentLanguage)
      {
        // Update the content language of the current player
        Player currentPlayer = PlayerHandler.CurrentPlayer;
        currentPlayer.ImmigrantContentLanguage = selectedContentLanguage;
        currentPlayer.ProgressChanged(DataChangeImportance.Normal);

        return null;
      }

      var player = new Player(tempID);

      player.readOnly = true;
      player.playerName = playerNameField.text;

      // Any state other than the boy toggle being on yields girl, including neither toggle being
      // on.
      player.gender = boyToggle.isOn ? Gender.boy : Gender.girl;
      player.excludedFromAnalysis = excludeFromAnalysisToggle.isOn;

      player.avatarSettings.Gender = player.gender;

      if (pinForm != null)
      { 
        player.passCode = pinForm.playerPIN;
      }

      if (immigrantVersion)
      {
        player.ImmigrantContentLanguage = selectedContentLanguage;
      }

      return player;
    }

    private void LoadImmigrantContentLanguages()
    {
      if (languageGroupContents != null)
      {
        for (int i = languageGroupContents.childCount - 1; i >= 0; i--)
        {
          // Removed back to front with DestroyImmediate so indices stay valid and old buttons are
          // gone before new ones are added under the same parent.
          DestroyImmediate(languageGroupContents.GetChild(i).gameObject);
        }
      }

      ContentLanguageAsset contentLanguageAsset = Resources.Load<ContentLanguageAsset>("ContentLanguages");

      // Without the asset, immigrantVersion stays false and the form remains a single step.
      if (contentLanguageAsset == null)
      {
        return;
      }

      languageToggleGroup = contentLanguageGroup.GetComponentInChildren<ToggleGroup>(true);

      Debug.Log(" - Found " + contentLanguageAsset.languages.Length + " content languages.");
      foreach (ContentLanguage lang in contentLanguageAsset.languages)
      {
        GameObject button = Instantiate(languageButtonPrefab);
        button.transform.SetParent(languageGroupContents, false);
        // The object name doubles as the language code passed to LanguageSelectionChanged and
        // matched in InitializeForm.
        button.name = lang.languageCode;

        ContentLanguageButton contentLangButton = button.GetComponent<ContentLanguageButton>();

        contentLangButton.icon.sprite = lang.languageIcon;
        contentLangButton.nameText.text = lang.languageName;
        contentLangButton.descriptionText.text = lang.languageDescription;

        Toggle toggle = button.GetComponent<Toggle>();
        toggle.group = languageToggleGroup;
        // Only a toggle turning on reports a change; the false event fired when the group switches
        // another toggle off is ignored.
        toggle.onValueChanged.AddListener((bool selected) => { if (selected) { LanguageSelectionChanged(button.name); } });
      } // foreach ContentLanguageAsset...

      immigrantVersion = true;
    }

    public override void CreatePlayerButtonClicked()
    {
      // Single-step forms create at once; the wizard needs one click to reach the language step
      // and a second to create.
      if (!immigrantVersion)
      {
        CreatePlayer();
      }
      else if (immigrantVersion && currentFormState == FormState.NameAndGender)
      {
        SwitchFormState(FormState.SelectContentLanguage);
      }
      else if (immigrantVersion && currentFormState == FormState.SelectContentLanguage)
      {
        CreatePlayer();
      }
    }

    private bool OnEscPressed()
    {
      // Returning true marks Escape as handled after stepping back to the first step.
      if (currentFormState == FormState.SelectContentLanguage && !AdjustImmigrantContentLanguage)
      {
        BackToNameAndGender();

        return true;
      }

      // false lets other handlers deal with Escape on the first step and in adjust mode.
      return false;
    }

    private void LanguageSelectionChanged(string lang)
    {
      if (Game.IsDebugBuild)
      {
        Debug.Log("Selected content language: " + lang);
      }
      selectedContentLanguage = lang;
      UpdateCreateButton();
    }

    private void SwitchFormState(FormState newState)
    {
      currentFormState = newState;

      switch (currentFormState)
      {
        case FormState.NameAndGender:
          nameAndGenderGroup.SetActive(true);
          contentLanguageGroup.SetActive(false);
          exitButton.SetActive(true);
          backButton.SetActive(false);
          break;

        case FormState.SelectContentLanguage:
          nameAndGenderGroup.SetActive(false);
          contentLanguageGroup.SetActive(true);
          // In adjust mode the exit button is the only way out, because there is no name step to
          // return to.
          exitButton.SetActive(AdjustImmigrantContentLanguage);
          backButton.SetActive(!AdjustImmigrantContentLanguage);
          break;
      }

      UpdateCreateButton();
    }

    public void BackToNameAndGender()
    {
      if (!AdjustImmigrantContentLanguage)
      {
        SwitchFormState(FormState.NameAndGender);
      }
    }
  }
}

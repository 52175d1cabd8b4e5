using GraphoGame.avatar.customization;
using GraphoGame.levelselector;
using GraphoGame.playercreation;
using GraphoGame.playerselector;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void PlayerSelector()
    {
        var root = new GameObject("PlayerSelector");
        var selector = root.AddComponent<PlayerSelector>();
        root.AddComponent<PlayerSelectorRobot>();
        UI.Add<Image>(root.transform, "Logo").gameObject.AddComponent<LoadTitleLogoSprite>();
        UI.Add<LoadTitleLogo>(root.transform, "Title");
        UI.Add<LoadLinkButtons>(root.transform, "Links");
        selector.playerButtonTemplate = UI.Button(UI.Object(root.transform, "Players").transform, "Template", "");
        selector.playerButtonTemplate.gameObject.SetActive(false);
        var warnings = root.AddComponent<ConnectionWarnings>();
        warnings.internetWarning = UI.Tmp(root.transform, "InternetWarning", "No connection to the server").gameObject;
        warnings.internetWarning.SetActive(false);
    }

    static void NewPlayerForm<T>() where T : BasePlayerCreationForm
    {
        var root = new GameObject(typeof(T) == typeof(NewPlayerForm) ? "NewPlayer" : "NewPlayerResearch") { tag = "GameController" };
        BasePlayerCreationForm form = root.AddComponent<T>();
        var step1 = UI.Object(root.transform, "NameAndGender").transform;
        form.playerNameField = UI.Input(step1, "Name", form.CleanAndValidate);
        var gender = UI.Add<ToggleGroup>(step1, "Gender");
        form.boyToggle = UI.Toggle(gender.transform, "Boy", "Boy", gender);
        form.boyToggle.isOn = true;
        form.girlToggle = UI.Toggle(gender.transform, "Girl", "Girl", gender);
        form.excludeFromAnalysisToggle = UI.Toggle(step1, "Exclude", "Exclude from analysis");
        var groups = UI.Button(step1, "Groups", "Groups");
        groups.onClick.AddListener(groups.gameObject.AddComponent<NewPlayerAssignGroupsButton>().ChooseNewPlayerGroups);

        var pin = UI.Add<PlayerPINForm>(step1, "PIN");
        UI.Set(pin, "setPINButton", UI.Button(pin.transform, "Set", "Set PIN", pin.SetPIN));
        UI.Set(pin, "clearPINButton", UI.Button(pin.transform, "Clear", "Clear PIN", pin.ClearPIN));
        UI.Set(pin, "pinText", UI.Tmp(pin.transform, "Text", ""));
        pin.transform.Find("Clear").gameObject.SetActive(false);
        pin.transform.Find("Text").gameObject.SetActive(false);
        UI.Set(form, "pinForm", pin);

        form.createButton = UI.Button(root.transform, "Create", "Create", form.CreatePlayerButtonClicked);
        form.createButton.interactable = false;
        form.exitButton = UI.Button(root.transform, "Exit", "Exit", () => form.ExitModule()).gameObject;
        form.exitButton.AddComponent<ClickOnEsc>();
        UI.Set(root.AddComponent<NewPlayerFormRobot>(), "module", form);

        if (form is NewPlayerFormResearch research)
        {
            research.additionalInfoObject = UI.Object(step1, "ResearchCode");
            UI.Input(research.additionalInfoObject.transform, "Code", research.UpdateCreateButton);
            return;
        }
        var languages = UI.Object(root.transform, "Languages");
        UI.Set(form, "nameAndGenderGroup", step1.gameObject);
        UI.Set(form, "contentLanguageGroup", languages);
        UI.Set(form, "languageGroupContents", UI.Add<ToggleGroup>(languages.transform, "List").transform);
        UI.Set(form, "languageButtonPrefab", Resources.Load<GameObject>("ContentLanguageButton"));
        UI.Set(form, "backButton", UI.Button(root.transform, "Back", "Back", ((NewPlayerForm)form).BackToNameAndGender).gameObject);
    }

    static void AvatarCustomization()
    {
        var avatar = new GameObject("AvatarCustomization").AddComponent<PlayerAvatarCustomization>();
        avatar.exitButton = UI.Button(avatar.transform, "Back", "Back", avatar.Back).gameObject;
        avatar.exitButton.AddComponent<ClickOnEsc>();
        UI.Button(avatar.transform, "Done", "Done", avatar.Done);
    }

    static void LevelSelector()
    {
        var selector = new GameObject("LevelSelector").AddComponent<BaseLevelSelector>();
        selector.contentLanguageText = UI.Tmp(selector.transform, "ContentLanguage", "");
        UI.Button(selector.transform, "ChangeLanguage", "Change language", selector.AdjustContentLanguage);
        selector.exitButton = UI.Button(selector.transform, "Exit", "Exit", () => selector.ExitModule()).gameObject;
        selector.exitButton.AddComponent<ClickOnEsc>();
    }
}

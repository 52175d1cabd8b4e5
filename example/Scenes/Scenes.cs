using System;
using GraphoGame;
using GraphoGame.sound;
using GraphoGame.ui.menus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine data of the game: its scenes and the prefabs and menus that Resources.Load names.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        SceneManager.RegisterScene("PlayerSelector", PlayerSelector);
        SceneManager.RegisterScene("NewPlayer", NewPlayerForm<GraphoGame.playercreation.NewPlayerForm>);
        SceneManager.RegisterScene("NewPlayerResearch", NewPlayerForm<GraphoGame.playercreation.NewPlayerFormResearch>);
        SceneManager.RegisterScene("AvatarCustomization", AvatarCustomization);
        SceneManager.RegisterScene("LevelSelector", LevelSelector);
        RegisterPrefabs();
        RegisterPlayerManager();
    }

    /// <summary>
    /// Loads the first scene: the Game with its GameID and robot flag.
    /// </summary>
    public static void Start(GameID gameID, bool robot)
    {
        SceneManager.RegisterScene("Start", () =>
        {
            var game = new GameObject("Game").AddComponent<Game>();
            game.gameObject.AddComponent<SoundEngine>().clickEffect = new AudioClip { name = "click" };
            UI.Set(game, "gameID", gameID);
            UI.Set(game, "runRobotBatch", robot);
        });
        SceneManager.LoadScene("Start");
    }

    static void Prefab(string name, Action<GameObject> build)
    {
        Resources.RegisterPrefab(name, () =>
        {
            var go = new GameObject(name);
            build(go);
            return go;
        });
    }

    static void RegisterPrefabs()
    {
        Prefab("ContentLanguageButton", go =>
        {
            go.AddComponent<Toggle>();
            var b = go.AddComponent<ContentLanguageButton>();
            b.icon = UI.Add<Image>(go.transform, "Icon");
            b.nameText = UI.Tmp(go.transform, "Name", "");
            b.descriptionText = UI.Tmp(go.transform, "Description", "");
        });
        Prefab("TitleSprite", go => UI.Add<Image>(go.transform, "Image").sprite = Resources.Load<Sprite>("logo_wide"));
        Prefab("LinkButtons", go =>
        {
            UI.Button(go.transform, "Website", "Website");
            UI.Button(go.transform, "Feedback", "Feedback");
        });
        Prefab("PlayerGroupAssignDialog", go =>
        {
            var d = go.AddComponent<PlayerGroupAssignDialog>();
            UI.Tmp(go.transform, "Title", "Groups");
            d.groupToggleTemplate = UI.Toggle(UI.Object(go.transform, "Groups").transform, "Template", "");
            d.groupToggleTemplate.gameObject.SetActive(false);
            UI.Button(go.transform, "OK", "OK", d.Close);
        });
        Prefab("PlayerCodeDialog", go =>
        {
            var d = go.AddComponent<PlayerCodeDialog>();
            d.titleText = UI.Tmp(go.transform, "Title", "");
            d.codeField = UI.Input(go.transform, "Code", null);
            UI.Button(go.transform, "Apply", "Apply", d.Apply);
            UI.Button(go.transform, "Cancel", "Cancel", d.Close);
        });
        Prefab("ErrorDialog", go =>
        {
            var d = go.AddComponent<ErrorDialog>();
            d.title = UI.Tmp(go.transform, "Title", "");
            d.text = UI.Tmp(go.transform, "Text", "");
            UI.Button(go.transform, "OK", "OK", d.Close);
        });
        Prefab("ProgressDialog", go => go.AddComponent<ProgressDialogUI>().text = UI.Tmp(go.transform, "Text", ""));
    }
}

namespace GraphoGame.contentmanagement.scenemanagement
{
    /// <summary>
    /// Each value is the name of the scene it loads.
    /// </summary>
    public enum SceneName
    {
        ThemeChooser,
        NewPlayer,
        NewPlayerResearch,
        AvatarCustomization,
        PlayerSelector,
        PlayerManager,
        LevelSelector
    }
}

namespace GraphoGame
{
    /// <summary>
    /// Launch configurations; GameSettings.LoadSettings has a case for each.
    /// </summary>
    public enum GameID
    {
        Ekapeli,
        EkapeliMaahanmuuttaja_Android,
        Debug_PC,
        Release_PC,
        Debug_Android,
        Release_EinkTablets,
        Competition_Android,
        Eink,
        Eink_Android,
        FeedbackWebTool,
        DefaultSettings
    }
}

using GraphoGame.contentmanagement.scenemanagement;
using GraphoGame.player;
using GraphoGame.playercreation;
using GraphoGame.ui.menus;
using TMPro;

namespace GraphoGame.levelselector
{
  /// <summary>
  /// The level selector module. Levels read their content language from ContentLanguage.
  /// </summary>
  public class BaseLevelSelector : GameModule
  {
    public static string ContentLanguage { get; private set; }

    public TMP_Text contentLanguageText;

    private void Start()
    {
      contentLanguageText.text = ContentLanguage;
    }

    public static void PrepareImmigrantContent(Player player)
    {
      ContentLanguage = player.ImmigrantContentLanguage;
    }

    /// <summary>
    /// Opens the new player form on the current player in its content-language adjust mode.
    /// </summary>
    public void AdjustContentLanguage()
    {
      BasePlayerCreationForm.newPlayer = PlayerHandler.CurrentPlayer;
      BasePlayerCreationForm.AdjustImmigrantContentLanguage = true;
      Game.Instance.ActivateModule(SceneName.NewPlayer);
    }

    public static void StartLevelSelector()
    {
      Game.Instance.ActivateModule(SceneName.LevelSelector);
    }
  }
}

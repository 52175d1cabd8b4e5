/*
 * Holds the player whose settings are shown and titles the menu with that player's name; a static
 * check tells callers whether any player setting exists.
 */
using GraphoGame.game;
using GraphoGame.player;
using TMPro;
using UnityEngine;

namespace GraphoGame.ui.menus
{
  /// <summary>
  /// The per-player settings of the GameID, opened from the player manager's expanded card.
  /// </summary>
  public class PlayerSettingsMenu : MonoBehaviour
  {
    public TMP_Text titleText;

    private Player currentPlayer;
    public Player CurrentPlayer
    {
      get { return currentPlayer; }
      set
      {
        currentPlayer = value;
        titleText.text = string.Format(Language.Get("playerSettings_title"), value.playerName);
      }
    }

    public static bool HaveSettingsForPlayer(Player player)
    {
      // The answer comes from the GameSettings flags alone, so it is the same for every player.
      return GameSettings.ShowPlayerLetterCaseSetting || GameSettings.ReadingLevelSettingsAvailable != null;
    }

    public void Close()
    {
      Destroy(gameObject);
    }
  }
}

/*
 * Ends player creation: Back reopens whichever scene SetPreviousModule last named, and Done adds
 * the form's new player to the chosen groups, saves, clears the form's player and opens the player
 * selector.
 */
using GraphoGame.contentmanagement.scenemanagement;
using GraphoGame.playercreation;
using GraphoGame.playerselector;
using GraphoGame.ui.menus;
using GraphoGame.user;
using System.Collections.Generic;

namespace GraphoGame.avatar.customization
{
  /// <summary>
  /// The last step of player creation: Back returns to the form, Done adds the new player to its
  /// groups.
  /// </summary>
  public class PlayerAvatarCustomization : GameModule
  {
    private static SceneName previousModule = SceneName.NewPlayer;

    public static void SetPreviousModule(SceneName scene)
    {
      previousModule = scene;
    }

    public void Back()
    {
      Game.Instance.ActivateModule(previousModule);
    }

    public void Done()
    {
      User user = UserHandler.Instance.CurrentUser;
      List<long> groupIDs = BasePlayerCreationForm.SelectedGroupsForNewPlayer;
      foreach (Group group in user.Groups)
      {
        // With no groups chosen, the player joins only the user's current group; a chosen ID that
        // matches none of the user's groups is skipped.
        if (groupIDs.Contains(group.id) || (groupIDs.Count == 0 && group == user.CurrentGroup))
        {
          group.players.Add(BasePlayerCreationForm.newPlayer);
        }
      }
      UserHandler.Instance.Save();

      BasePlayerCreationForm.newPlayer = null;
      PlayerSelector.StartPlayerSelector();
    }
  }
}

using GraphoGame.playerselector;
using UnityEngine;

namespace GraphoGame.ui.menus
{
  /// <summary>
  /// A screen loaded as its own scene. Exiting returns to the player selector unless a module
  /// overrides it.
  /// </summary>
  public class GameModule : MonoBehaviour
  {
    public GameObject exitButton;

    public virtual bool ExitModule()
    {
      PlayerSelector.StartPlayerSelector();
      return true;
    }

    public static T FindModule<T>() where T : GameModule
    {
      return FindObjectOfType<T>();
    }
  }
}

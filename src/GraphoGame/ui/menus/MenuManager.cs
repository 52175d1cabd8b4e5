/*
 * Shows one menu at a time: SwitchMenu swaps the current menu for a copy of a Resources prefab,
 * parents it under this object and passes it to a callback for setup. Error dialogs and tooltip
 * hiding go through the same object.
 */
using System;
using UnityEngine;

namespace GraphoGame.ui.menus
{
  /// <summary>
  /// Opens one menu prefab at a time under itself. Made on demand, so each scene gets its own.
  /// </summary>
  public class MenuManager : MonoBehaviour
  {
    private static MenuManager instance;
    public static MenuManager Instance
    {
      get
      {
        // Unity's == also matches a destroyed object, so once the scene that held the old one
        // unloads, the next call builds a new one.
        if (instance == null)
        {
          instance = new GameObject("MenuManager").AddComponent<MenuManager>();
        }
        return instance;
      }
    }

    private GameObject currentMenu;

    public void SwitchMenu(string menuName, Action<GameObject> callback)
    {
      if (currentMenu != null)
      {
        DestroyImmediate(currentMenu);
      }

      currentMenu = Instantiate(Resources.Load<GameObject>(menuName));
      currentMenu.name = menuName;
      currentMenu.transform.SetParent(transform, false);
      callback(currentMenu);
    }

    public void ShowErrorDialog(string title, string text, Action callback)
    {
      SwitchMenu("ErrorDialog", delegate (GameObject go)
      {
        ErrorDialog dialog = go.GetComponent<ErrorDialog>();
        dialog.title.text = title;
        dialog.text.text = text;
        dialog.closedListener = callback;
      });
    }

    public void HideTooltip()
    {
      Tooltip.Hide();
    }
  }
}

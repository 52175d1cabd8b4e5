using TMPro;
using UnityEngine;

namespace GraphoGame.ui.menus
{
  /// <summary>
  /// The "ProgressDialog" menu: a text shown while something runs in the background.
  /// </summary>
  public class ProgressDialogUI : MonoBehaviour
  {
    public TMP_Text text;

    private static ProgressDialogUI current;

    public static void ShowProgressDialog(string text, bool showSpinner, bool cancelable)
    {
      MenuManager.Instance.SwitchMenu("ProgressDialog", delegate (GameObject go)
      {
        current = go.GetComponent<ProgressDialogUI>();
        current.text.text = text;
      });
    }

    public static void CloseProgressDialog()
    {
      Destroy(current.gameObject);
    }
  }
}

using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GraphoGame.ui.menus
{
  /// <summary>
  /// Asks a player's PIN. The code handed to the listener is the player ID and the PIN joined by
  /// an underscore, or "" when the field is empty.
  /// </summary>
  public class PlayerCodeDialog : MonoBehaviour
  {
    public TMP_Text titleText;
    public InputField codeField;

    public Action<string> codeAppliedListener;

    private long playerID;

    public void Init(long playerID, string title)
    {
      this.playerID = playerID;
      titleText.text = title;
    }

    public void Apply()
    {
      codeAppliedListener(codeField.text.Length > 0 ? playerID + "_" + codeField.text : "");
      Close();
    }

    public void Close()
    {
      Destroy(gameObject);
    }
  }
}

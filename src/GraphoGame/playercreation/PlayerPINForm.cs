/*
 * PIN control on the creation form. The playerPIN setter is the one place that stores the PIN and
 * switches between the set button and the shown PIN with its clear button. SetPIN opens the code
 * dialog with the form's temporary player ID and stores whatever code it reports. The creation
 * form reads playerPIN when building a player and writes it back when refilling a pending one.
 */
using GraphoGame.ui.menus;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GraphoGame.playercreation
{
  public class PlayerPINForm : MonoBehaviour
  {
    [SerializeField]
    private Button setPINButton;

    [SerializeField]
    private Button clearPINButton;

    [SerializeField]
    private TMP_Text pinText;

    private BasePlayerCreationForm creationForm;

    private string _playerPIN;
    public string playerPIN
    {
      get { return _playerPIN; }
      set
      {
        // Empty strings are stored as null, so readers only ever see null or a real PIN.
        if (string.IsNullOrEmpty(value))
        {
          _playerPIN = null;

          pinText.gameObject.SetActive(false);
          clearPINButton.gameObject.SetActive(false);
          setPINButton.gameObject.SetActive(true);
        }
        else
        {
          _playerPIN = value;

          if (_playerPIN.Contains("_"))
          {
            // Only the text after the first underscore is displayed; example: "12_3456" shows
            // "PIN: 3456" while the stored value keeps the prefix.
            pinText.text = "PIN: " + _playerPIN.Substring(_playerPIN.IndexOf('_') + 1);
          }
          else
          {
            pinText.text = "PIN: " + _playerPIN;
          }

          pinText.gameObject.SetActive(true);
          clearPINButton.gameObject.SetActive(true);
          setPINButton.gameObject.SetActive(false);
        }
      }
    }

    private void Start()
    {
      // Looked up in Start; SetPIN relies on it to pass tempID to the dialog.
      creationForm = UnityEngine.Object.FindObjectOfType<BasePlayerCreationForm>();
    }

    public void SetPIN()
    {
      MenuManager.Instance.SwitchMenu("PlayerCodeDialog", delegate (GameObject go)
      {
        PlayerCodeDialog codeDialog = go.GetComponent<PlayerCodeDialog>();
        codeDialog.Init(creationForm.tempID, Language.Get("choosePIN"));
        codeDialog.codeAppliedListener = delegate (string code)
        {
          if (!string.IsNullOrEmpty(code))
          {
            playerPIN = code;
          }
          else
          {
            playerPIN = null;
          }
        };
      });
    }

    public void ClearPIN()
    {
      playerPIN = null;
    }
  }
}

/*
 * Opens the password menu through MenuManager and stores the caller's callback on it. On Check or
 * Cancel it destroys the menu and reports one PasswordResult.
 */
using System;
using GraphoGame.connection;
using GraphoGame.user;
using UnityEngine;
using UnityEngine.UI;

namespace GraphoGame.ui.menus
{
  /// <summary>
  /// Asks the current user's password again and checks it with the auth server before a
  /// protected change.
  /// </summary>
  public class PasswordChecker : MonoBehaviour
  {
    public enum PasswordResult
    {
      SUCCESS,
      WRONG_PASSWORD,
      CANCELLED
    }

    public InputField passwordField;

    private Action<PasswordResult> callback;

    public static void PasswordCheck(Action<PasswordResult> callback, string info)
    {
      MenuManager.Instance.SwitchMenu("PasswordChecker", delegate (GameObject go)
      {
        go.GetComponent<PasswordChecker>().callback = callback;
      });
    }

    public void Check()
    {
      AuthServer.Instance.CheckPassword(UserHandler.Instance.CurrentUser, passwordField.text, delegate (GraphoStatusCode status)
      {
        // Any status but OK is reported as a wrong password, a lost connection included.
        Close(status == GraphoStatusCode.OK ? PasswordResult.SUCCESS : PasswordResult.WRONG_PASSWORD);
      });
    }

    public void Cancel()
    {
      Close(PasswordResult.CANCELLED);
    }

    private void Close(PasswordResult result)
    {
      // Destroy waits until the frame ends, so the callback still runs and may open the next menu.
      Destroy(gameObject);
      callback(result);
    }
  }
}

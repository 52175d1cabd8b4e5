/*
 * Destroys its own object on Close, then calls closedListener if one is set.
 */
using System;
using TMPro;
using UnityEngine;

namespace GraphoGame.ui.menus
{
  public class ErrorDialog : MonoBehaviour
  {
    public TMP_Text title;
    public TMP_Text text;

    public Action closedListener;

    public void Close()
    {
      Destroy(gameObject);
      closedListener?.Invoke();
    }
  }
}

using System;
using UnityEngine;

/// <summary>
/// Global input: hands an escape press to the newest handler first, until one handles it.
/// </summary>
public class GInput : MonoBehaviour
{
    public static event Func<bool> OnEscapePressedEvent;

    public static bool inputEnabled = true;

    private void Update()
    {
        if (inputEnabled && OnEscapePressedEvent != null && Input.GetKeyDown(KeyCode.Escape))
        {
            Delegate[] handlers = OnEscapePressedEvent.GetInvocationList();
            for (int i = handlers.Length - 1; i >= 0; i--)
            {
                if (((Func<bool>)handlers[i])())
                {
                    break;
                }
            }
        }
    }
}

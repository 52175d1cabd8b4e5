using GraphoGame.sound;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// When added to a button, this script will make the game act as if that button was pressed when
/// escape key is pressed.
/// </summary>
public class ClickOnEsc : MonoBehaviour
{
    public Button button;

    [SerializeField]
    private bool playClickSound = true;

    private void Awake()
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so hidden buttons don't react to escape.
        GInput.OnEscapePressedEvent += OnEscPressed;
    }
    
    private void OnDisable()
    {
        GInput.OnEscapePressedEvent -= OnEscPressed;
    }

    /// <summary>
    /// Acts like a press on the button. Returning true presumably tells GInput the escape press was
    /// handled.
    /// </summary>
    private bool OnEscPressed()
    {
        Debug.Log("ClickOnEsc");
        if (playClickSound)
        {
            SoundEngine.Instance.PlayClickEffect();
        }

        button.onClick.Invoke();
        return true;
    }
}

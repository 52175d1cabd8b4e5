using GraphoGame.player.alerts;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the alert rows that a CustomAlertRow draws from its own prefab.
/// </summary>
public abstract class CustomAlertBehaviour : MonoBehaviour
{
    [SerializeField]
    protected Image icon;

    public abstract void PopulateWithAlert(Alert alert);

    public void SetIcon(Sprite sprite, Color color)
    {
        icon.sprite = sprite;
        icon.color = color;
    }
}

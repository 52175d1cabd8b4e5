using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tap shows tooltipText in the screen's Tooltip.
/// </summary>
public class TouchTooltipTrigger : MonoBehaviour, IPointerClickHandler
{
    public string tooltipText;

    public void OnPointerClick(PointerEventData eventData)
    {
        Tooltip.Show(tooltipText);
    }
}

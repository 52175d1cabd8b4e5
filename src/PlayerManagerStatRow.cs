/*
 * One row of the expanded player card, filling optional name, value, icon and tooltip parts; each
 * setter skips parts that are not assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerManagerStatRow : MonoBehaviour
{
    public TMP_Text statName;
    public TMP_Text statValue;
    public Image icon;
    public TouchTooltipTrigger tooltip;

    /// <summary>
    /// Icon and tooltip start hidden and appear only when SetText gets a sprite or SetTooltip gets
    /// text.
    /// </summary>
    void Awake()
    {
        if (icon != null)
            icon.gameObject.SetActive(false);
        if (tooltip != null)
            tooltip.gameObject.SetActive(false);
    }

    public void SetIconColor(Color col)
    {
        if (icon != null)
            icon.color = col;
    }
    
    public void SetTooltip(string tip)
    {
        if (tooltip != null)
        {
            // Only null hides the tooltip; an empty string still shows the trigger.
            if (tip == null)
            {
                tooltip.gameObject.SetActive(false);
            }
            else
            {
                tooltip.gameObject.SetActive(true);
                tooltip.tooltipText = tip;
            }
        }
    }

    /// <summary>
    /// A null sprite hides the icon, so a reused row drops its earlier icon; a null value is
    /// written as the value text.
    /// </summary>
    public void SetText(string stat, string value, Sprite icon = null)
    {
        if (statName != null)
            statName.text = stat;

        if (statValue != null) 
            statValue.text = value;
        
        if (this.icon != null)
        {
	        if (icon != null)
	        {
		        this.icon.gameObject.SetActive(true);
		        this.icon.sprite = icon;
	        }
	        else
	        {
		        this.icon.gameObject.SetActive(false);
	        }
        }
    }
}

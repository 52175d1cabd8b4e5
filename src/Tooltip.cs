using TMPro;
using UnityEngine;

/// <summary>
/// The screen's one tooltip: a panel with a text that a TouchTooltipTrigger shows and
/// MenuManager.HideTooltip hides.
/// </summary>
public class Tooltip : MonoBehaviour
{
    private static Tooltip instance;

    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private TMP_Text text;

    public static bool TooltipActive
    {
        get { return instance != null && instance.panel.activeSelf; }
    }

    void Awake()
    {
        instance = this;
        panel.SetActive(false);
    }

    public static void Show(string tip)
    {
        instance.text.text = tip;
        instance.panel.SetActive(true);
    }

    public static void Hide()
    {
        instance.panel.SetActive(false);
    }
}

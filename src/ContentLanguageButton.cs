/*
 * References to the icon, name and description text shown on a content language button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ContentLanguageButton : MonoBehaviour
{
    public Image icon;
    public TMP_Text nameText;
    public TMP_Text descriptionText;
}

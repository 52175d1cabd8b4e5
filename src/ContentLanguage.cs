using System;
using UnityEngine;

/// <summary>
/// One content language option of the ContentLanguages asset.
/// </summary>
[Serializable]
public class ContentLanguage
{
    public string languageCode;
    public string languageName;
    public string languageDescription;
    public Sprite languageIcon;
}

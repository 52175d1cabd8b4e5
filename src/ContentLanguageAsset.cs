/*
 * Asset listing content languages, creatable from Unity's asset menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class ContentLanguageAsset : ScriptableObject
{
    public ContentLanguage[] languages;
}

/*
 * On awake, instantiates the TitleSprite prefab from Resources. It is then either parented under
 * this object or, when replaceImage is set, used only as a source: the sprite of its first Image
 * goes onto this object's Image and the instance is destroyed. A missing prefab is only logged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GraphoGame.playerselector
{
    public class LoadTitleLogo : MonoBehaviour
    {
        public bool replaceImage;

        // Use this for initialization
        void Awake()
        {
            GameObject prefab = Resources.Load("TitleSprite") as GameObject;

            if (prefab != null)
            {
                GameObject go = Instantiate(prefab);
                if (!replaceImage)
                {
                    go.transform.SetParent(this.transform, false);
                }
                else
                {
                    GetComponent<Image>().sprite = go.GetComponentInChildren<Image>().sprite;
                    // Destroyed immediately because only its sprite was needed.
                    DestroyImmediate(go);
                }
            }
            else
            {
                Debug.Log("TitleSprite not found?!");
            }
        }
    }
}

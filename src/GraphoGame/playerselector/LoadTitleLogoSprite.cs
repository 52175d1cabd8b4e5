/*
 * On awake, loads the sprite named by filename from Resources and puts it on this object's Image;
 * if no sprite is found it only logs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GraphoGame.playerselector
{
    public class LoadTitleLogoSprite : MonoBehaviour
    {
        public bool replaceImage;
        /// <summary>
        /// Resources path without a file extension; can be set per instance in the inspector.
        /// </summary>
        public string filename = "logo_wide";

        // Use this for initialization
        void Awake()
        {
            Sprite sprite = Resources.Load<Sprite>(filename);

            if (sprite != null)
            {
                GetComponent<Image>().sprite = sprite;
            }
            else
            {
                Debug.Log("TitleSprite not found?!");
            }
        }
    }
}

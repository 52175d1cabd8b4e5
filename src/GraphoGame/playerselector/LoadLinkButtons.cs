/*
 * On awake, instantiates the LinkButtons prefab from Resources, if it exists, as a child of this
 * object, keeping the prefab's local transform values.
 */
using UnityEngine;

namespace GraphoGame.playerselector
{
    public class LoadLinkButtons : MonoBehaviour
    {
        // Use this for initialization
        void Awake()
        {
            GameObject prefab = Resources.Load("LinkButtons") as GameObject;

            if (prefab != null)
            {
                GameObject go = Instantiate(prefab);
                go.transform.SetParent(this.transform, false);
            }
        }
    }
}

/*
 * Keeps its GameObject across scene loads and, once AndroidPlugin has set MainActivity, passes the
 * inspector's FabricID to the Java method FabricJasonInit a single time.
 */
using System.Collections;
using UnityEngine;

namespace Fabric.Internal
{
    public class FabricJason : MonoBehaviour
    {
        public string FabricID;

        void Start()
        {
            DontDestroyOnLoad(gameObject);
            StartCoroutine(Init());
        }

        IEnumerator Init()
        {
            // Checks once per frame; while MainActivity stays null the coroutine keeps waiting.
            while (AndroidPlugin.MainActivity== null)
                yield return null;
            AndroidPlugin.MainActivity.Call("FabricJasonInit", FabricID);
            yield return null;
        }
    }
}

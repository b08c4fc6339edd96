/*
 * Keeps its GameObject across scene loads, strips colons from the three inspector strings and
 * lowercases them, and once AndroidPlugin.MainActivity exists passes all three to the Java method
 * FillScreen a single time.
 */
using System.Collections;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class FillScreen : MonoBehaviour
    {
        public string ScreenHash1, ScreenHash2, ScreenHash3;

        // Use this for initialization
        private void Start()
        {
            DontDestroyOnLoad(gameObject);
            // Normalises the value, e.g. "AB:CD" becomes "abcd"; each string must be set in the
            // inspector, since a null field throws here and the coroutine never starts.
            ScreenHash1 = ScreenHash1.Replace(":", string.Empty).ToLower();
            ScreenHash2 = ScreenHash2.Replace(":", string.Empty).ToLower();
            ScreenHash3 = ScreenHash3.Replace(":", string.Empty).ToLower();
            StartCoroutine(Init());
        }

        IEnumerator Init()
        {
            // Checks once per frame until AndroidPlugin's Awake has cached the activity.
            while (AndroidPlugin.MainActivity == null)
                yield return null;
            AndroidPlugin.MainActivity.Call("FillScreen", ScreenHash1, ScreenHash2, ScreenHash3);
            yield return null;
        }
    }
}

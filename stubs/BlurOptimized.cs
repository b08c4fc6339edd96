// Stand-in for Unity Standard Assets' BlurOptimized image effect: a plain component.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}

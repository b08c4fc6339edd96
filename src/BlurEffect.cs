using UnityEngine;

public class BlurEffect : MonoBehaviour
{
    // Maintain pass of material as RenderTexture
    RenderTexture pass;

    public Material matH = null;
    public Material matV = null;

    void Awake()
    {
    }

    /// <summary>
    /// The pass texture is made once at the screen size and is not rebuilt if the resolution
    /// changes.
    /// </summary>
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (pass == null)
        {
            pass = new RenderTexture(Screen.width, Screen.height, 24);
        }

        // Blit src to pass, with matH
        Graphics.Blit(src, pass, matH);

        // Blit pass to dest, with matV
        Graphics.Blit(pass, dest, matV);
    }

    void OnDestroy()
    {
        if (pass != null)
            Destroy(pass);
    }
}

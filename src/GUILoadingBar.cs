/*
 * Shows a fraction as one of SpriteCount numbered sprite frames named SpriteName followed by the
 * frame number in parentheses.
 */
using UnityEngine;

public class GUILoadingBar : MonoBehaviour
{
    public string SpriteName;
    public int SpriteCount = 5;
    private UISprite sprMain;
    private float _Value;
    public float Value
    {
        get { return _Value; }
        set
        {
            _Value = value;
            if (sprMain == null)
            {
                sprMain = GetComponent<UISprite>();
            }
            // The frame number rounds Value times SpriteCount minus 1, so 0.5 with five frames
            // gives frame 2.
            sprMain.spriteName = string.Format("{0} ({1})", SpriteName, Mathf.RoundToInt(_Value * (SpriteCount - 1)));
        }
    }
}

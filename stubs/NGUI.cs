// Stand-in for NGUI, the UI library the game's screens are built with: plain holders of what the
// scripts set and read (texts, colors, sprites, values, anchors), in NGUI's class hierarchy.
// Nothing is drawn; taps reach the game through the host's typed input, not through these classes.
using System;
using UnityEngine;

/// <summary>Base of NGUI's widgets and panels: alpha and the four edge anchors.</summary>
public abstract class UIRect : MonoBehaviour
{
    /// <summary>One edge's anchor: a fraction of the target's size plus a pixel offset.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public float relative;
        public int absolute;

        public AnchorPoint(float relative) { this.relative = relative; }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }

    /// <summary>Lays the rectangle out from its anchors; nothing is laid out here.</summary>
    public void UpdateAnchors() { }
}

/// <summary>A drawn rectangle: color (with alpha) and size in pixels.</summary>
public class UIWidget : UIRect
{
    Color mColor = Color.white;

    public Color color
    {
        get => mColor;
        set => mColor = value;
    }

    public override float alpha
    {
        get => mColor.a;
        set => mColor.a = value;
    }

    public int width { get; set; } = 100;
    public int height { get; set; } = 100;
}

/// <summary>A widget that shows text.</summary>
public class UILabel : UIWidget
{
    string mText = "";

    /// <summary>Never null: null is kept as "".</summary>
    public string text
    {
        get => mText;
        set => mText = value ?? "";
    }

    public UIFont bitmapFont { get; set; }
    public int fontSize { get; set; } = 16;
    public NGUIText.Alignment alignment { get; set; } = NGUIText.Alignment.Automatic;
}

/// <summary>A widget that shows one sprite of an atlas, by name, optionally partly filled.</summary>
public class UISprite : UIWidget
{
    string mSpriteName = "";
    float mFillAmount = 1f;

    public string spriteName
    {
        get => mSpriteName;
        set => mSpriteName = value ?? "";
    }

    /// <summary>Part of the sprite drawn, kept within 0..1.</summary>
    public float fillAmount
    {
        get => mFillAmount;
        set => mFillAmount = Mathf.Clamp01(value);
    }
}

/// <summary>A widget that shows a whole texture, through a movable UV rectangle.</summary>
public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
    public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}

/// <summary>A bitmap font; the game matches fonts by name.</summary>
public class UIFont : MonoBehaviour { }

/// <summary>Groups widgets; its alpha multiplies theirs.</summary>
public class UIPanel : UIRect
{
    float mAlpha = 1f;

    /// <summary>Kept within 0..1.</summary>
    public override float alpha
    {
        get => mAlpha;
        set => mAlpha = Mathf.Clamp01(value);
    }

    public int sortingOrder { get; set; }
}

/// <summary>A tappable button with a sprite for each state.</summary>
public class UIButton : MonoBehaviour
{
    bool mIsEnabled = true;

    /// <summary>Whether the button takes taps; a disabled component never does.</summary>
    public bool isEnabled
    {
        get => enabled && mIsEnabled;
        set => mIsEnabled = value;
    }

    /// <summary>The color the button's sprite shows when it is neither hovered nor pressed.</summary>
    public Color defaultColor { get; set; } = Color.white;

    string mNormal = "", mHover = "", mPressed = "", mDisabled = "";
    public string normalSprite { get => mNormal; set => mNormal = value ?? ""; }
    public string hoverSprite { get => mHover; set => mHover = value ?? ""; }
    public string pressedSprite { get => mPressed; set => mPressed = value ?? ""; }
    public string disabledSprite { get => mDisabled; set => mDisabled = value ?? ""; }
}

/// <summary>A text field: value holds the typed text.</summary>
public class UIInput : MonoBehaviour
{
    string mValue = "";

    public string value
    {
        get => mValue;
        set => mValue = value ?? "";
    }
}

/// <summary>A bar filled to value, a fraction kept within 0..1.</summary>
public class UIProgressBar : MonoBehaviour
{
    float mValue = 1f;

    public float value
    {
        get => mValue;
        set => mValue = Mathf.Clamp01(value);
    }
}

/// <summary>A progress bar the player can drag.</summary>
public class UISlider : UIProgressBar { }

/// <summary>A slider that shows and sets a scroll view's position (0 = start, 1 = end).</summary>
public class UIScrollBar : UISlider { }

/// <summary>A scrollable area; its children are moved by dragging and by SpringPanel.</summary>
public class UIScrollView : MonoBehaviour { }

/// <summary>Sits on a child of a scroll view so that dragging it drags that view.</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

/// <summary>
/// While enabled, eases its object's local position towards target (strength 10 per second, on
/// unscaled time), then sits on the target and disables itself.
/// </summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    void Update()
    {
        // Each second the remaining distance shrinks by a factor of e^strength.
        float t = 1f - (float)Math.Exp(-strength * RealTime.deltaTime);
        Vector3 pos = Vector3.Lerp(transform.localPosition, target, t);
        if ((target - pos).sqrMagnitude < 0.01f)
        {
            pos = target;
            enabled = false;
        }
        transform.localPosition = pos;
    }
}

/// <summary>Time that runs on while the game is paused (Time.timeScale 0).</summary>
public static class RealTime
{
    public static float time => Time.unscaledTime;
    public static float deltaTime => Time.unscaledDeltaTime;
}

public static class NGUITools
{
    /// <summary>Volume of NGUI's interface sounds, 0..1.</summary>
    public static float soundVolume { get; set; } = 1f;
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Right }
}

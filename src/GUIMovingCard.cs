/*
 * Makes a card sprite follow the pointer by pinning all four anchors of its widget to the
 * pointer's screen fraction. StartMoving sets the card and slot, activates the card and positions
 * it at once.
 */
using UnityEngine;

public class GUIMovingCard : MonoBehaviour
{
    internal bool CanSpawn = false;
    internal CommonDB.UnitData MyUnitData;
    internal int WayLineNo;
    internal int CardSlot;
    UIWidget MyWidget;
    public UISprite MySprite;

    void Awake()
    {
        MyWidget = GetComponent<UIWidget>();
    }

    public void StartMoving(int slot, CommonDB.UnitData myUnitData)
    {
        MyUnitData = myUnitData;
        MySprite.spriteName = string.Format("Card ({0})", myUnitData.SprNo);
        CardSlot = slot;
        // Activating first lets Awake set MyWidget if this is the first activation, before Update
        // uses it. Calling Update and UpdateAnchors places the card at the pointer in this frame
        // rather than the next.
        gameObject.SetActive(true);
        Update();
        MyWidget.UpdateAnchors();
    }
    
    private void Update()
    {
        UIRect.AnchorPoint left = MyWidget.leftAnchor;
        UIRect.AnchorPoint right = MyWidget.rightAnchor;
        // Left and right share one relative value, and top and bottom share another; a pointer at
        // x = 480 on a 960-wide screen gives 0.5.
        left.relative = right.relative = Input.mousePosition.x / Screen.width;
        MyWidget.topAnchor.relative = MyWidget.bottomAnchor.relative = Input.mousePosition.y / Screen.height;
    }
}

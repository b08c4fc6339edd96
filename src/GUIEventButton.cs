/*
 * Forwards a click, with this button's Index, to the start popup's event handler.
 */
using UnityEngine;

public class GUIEventButton : MonoBehaviour
{
    internal int Index = 0;
    public UILabel lblText;

    public void btnClicked()
    {
        GUIManager.Popup<WidgetStartPopup>().btnEvent_Clicked(Index);
    }
}

/*
 * Shows one selectable avatar and, when clicked, moves the shared GUIAvatarIndic onto it and
 * records its index there.
 */
using UnityEngine;

public class GUIAvatar : MonoBehaviour 
{
    int Index;
    GUIAvatarIndic Indicator;

    public void Initialize(int index, GUIAvatarIndic indic)
    {
        Index = index;
        Indicator = indic;
        
        GetComponent<UISprite>().spriteName = string.Format(GameDic.tr(Dic.commander_av), Index);
    }

    public void btnClicked()
    {
        Indicator.SetIndex(transform.position, Index);
    }
}

/*
 * When ShowText is called, copies an input field's text, passed through GUIManager.LangFix, into a
 * display label.
 */
using UnityEngine;

public class GUIInput : MonoBehaviour
{
    public UILabel ShowLable;
    private UIInput Input;
    // Use this for initialization
    void Start()
    {
        Input = GetComponent<UIInput>();
    }

    public void ShowText()
    {
        ShowLable.text = GUIManager.LangFix(Input.value);
    }
}

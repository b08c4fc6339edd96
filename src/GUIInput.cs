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

    /// <summary>
    /// Mirrors the input's text into another label after passing it through LangFix.
    /// </summary>
    public void ShowText()
    {
        string InputValue = Input.value;
        ShowLable.text = GUIManager.LangFix( InputValue);
    }
}

/*
 * Toast popup that puts the text passed to Show into its label, and each frame fades its "Center
 * Container" widget by the base class's ShowPercent.
 */
using UnityEngine;


public class WidgetToast : MenuWidget
{
    UIWidget CenterContainer;
    public UILabel lblMainText;


    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    public override void Show(float delay, string serializedData)
    {
        base.Show(delay, serializedData);

        lblMainText.text = serializedData;
		Hide();
    }

    void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
	}
}

/*
 * Gift-code popup that cleans the typed text and passes it to PacketManager.ShopGiftRedeem. The
 * popup is not closed here.
 */
using UnityEngine;

public class WidgetGiftCode : MenuWidget
{
    public UILabel lblInput;
    UIWidget CenterContainer;

    // Use this for initialization
    void Start ()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

	protected override void SetData (string serializedData)
	{
		base.SetData (serializedData);
	}

    public void btnRedeem_Clicked()
    {
        string strInput = lblInput.text;
        // Line breaks are removed anywhere, then Trim strips outer whitespace; inner spaces are
        // kept, and an empty result is still sent.
        strInput = strInput.Replace("\n", string.Empty);
        strInput = strInput.Trim();

        PacketManager.ShopGiftRedeem(strInput);
    }

    // Update is called once per frame
    void Update ()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}

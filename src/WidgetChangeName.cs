using UnityEngine;

/// <summary>
/// Rename popup; the OK button is enabled only while the typed name is 1 to 20 characters long.
/// </summary>
public class WidgetChangeName : MenuWidget
{
    public UILabel lblName;
    public UILabel lblInput;
    public UIButton btnOK;
    UIWidget CenterContainer;

    // Use this for initialization
    void Start ()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

	protected override void SetData (string serializedData)
	{
		base.SetData (serializedData);
        lblInput.text = GameManager.Client.name;
        lblName.text = GUIManager.LangFix(GameManager.Client.name);
	}

    public void btnOK_Clicked()
    {
        // Sends the input label text, not the LangFix-processed lblName.
        PacketManager.ClientChangeName(lblInput.text);
        GUIManager.GoBacK();
    }

    // Update is called once per frame
    void Update ()
    {
        base.Update();

        int length = lblInput.text.Length;

        if (0 < length && length <= 20)
            btnOK.isEnabled = true;
        else
            btnOK.isEnabled = false;

        CenterContainer.alpha = ShowPercent;
    }
}

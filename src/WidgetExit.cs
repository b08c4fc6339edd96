/*
 * Exit-confirmation popup that plays its AudioSource when shown unless the splash screen is
 * active, and quits the application on confirm.
 */
using UnityEngine;

public class WidgetExit : MenuWidget
{
    UIWidget CenterContainer;

    // Use this for initialization
    void Start ()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

	protected override void SetData (string serializedData)
	{
		base.SetData (serializedData);

        if (!GUIManager.Section<WidgetSplashScreen>().isActiveAndEnabled)
        {
            // Needs an AudioSource on the same GameObject.
            GetComponent<AudioSource>().Play();
        }
	}

    public void btnExit_Clicked()
    {
        ExitIfLogoutWasUnsuccessful();
    }

    /// <summary>
    /// Calls Application.Quit directly; no logout happens here. Unity ignores Application.Quit
    /// inside the editor.
    /// </summary>
    public void ExitIfLogoutWasUnsuccessful()
    {
        Application.Quit();
    }

    // Update is called once per frame
    void Update ()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}

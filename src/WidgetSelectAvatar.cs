/*
 * Avatar picker laid out as a 5-by-3 grid of 15 avatars cloned from a hidden sample. Each avatar
 * shares AvatarIndicator, which holds the current choice. SetData preselects the player's current
 * avatar, and OK sends the indicator's index to the server.
 */
using UnityEngine;

public class WidgetSelectAvatar : MenuWidget
{
    public GameObject SampleAvatar;
    public GUIAvatarIndic AvatarIndicator;
    UIWidget CenterContainer;

    /// <summary>
    /// Fixed size of 15, matching the 3 rows of 5 built in Start; avatar_no must fall in 0..14.
    /// </summary>
    GUIAvatar[] Avatars = new GUIAvatar[15];

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();

        SampleAvatar.SetActive(false);

        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 5; i++)
            {
                int Index = i + j * 5;
                var avatarObject = Instantiate(SampleAvatar, SampleAvatar.transform.parent);
                avatarObject.transform.localScale = new Vector3(1, 1, 1);
                // Columns are 150 apart to the right and rows 150 apart downward, starting 20
                // above the sample; index 7 (i = 2, j = 1) is offset by (300, -130).
                avatarObject.transform.localPosition += new Vector3(i * 150, 20 + j * -150, 0);
                Avatars[Index] = avatarObject.GetComponent<GUIAvatar>();
                Avatars[Index].Initialize(Index, AvatarIndicator);
                avatarObject.SetActive(true);
            }
        }
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        // Simulates a click on the current avatar so the indicator starts on it.
        Avatars[GameManager.Client.avatar_no].btnClicked();
    }

    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }

    public void btnOk_Clicked()
    {
        PacketManager.ClientChangeAvatar(AvatarIndicator.Index);
        GUIManager.GoBacK();
    }
}

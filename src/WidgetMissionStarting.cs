/*
 * Shows the pre-match card with both players' names, avatars and trophy counts, and plays the
 * start clip each time SetData runs. Start must have run first, since it creates the AudioSource
 * that SetData plays and caches the container whose alpha Update ties to ShowPercent.
 */
using UnityEngine;

// ================================================================================
public class WidgetMissionStarting : MenuWidget
{
    public UILabel lblPlayerName;
    public UISprite iconPlayerAvatar;
    public UILabel lblPlayerTrophy;
    public UILabel lblOppName;
    public UISprite iconOppAvatar;
    public UILabel lblOppTrophy;

    private UIWidget MainContainer;

    public AudioClip clipStartMission;
    private AudioSource audMain;

    // ================================================================================
    void Start()
    {
        MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();
        // The source is created with the start clip and does not play on awake, so it sounds only
        // when SetData calls Play.
        audMain = gameObject.AddComponent<AudioSource>();
        audMain.playOnAwake = false;
        audMain.clip = clipStartMission;
    }
    // ================================================================================
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        lblPlayerName.text = GUIManager.LangFix(GameManager.Client.name);
        iconPlayerAvatar.spriteName = string.Format(GameDic.tr(Dic.commander_av), GameManager.Client.avatar_no);
        // The stake the match took (at most ten) is added back, as on the action overlay, so both
        // screens show the count the player came with.
        lblPlayerTrophy.text = string.Format("{0:N0}", (GameManager.Client.trophy + PacketManager.MissionTrophyTaken));
        lblOppName.text = GUIManager.LangFix(GameManager.Opponent.name);
        iconOppAvatar.spriteName = string.Format(GameDic.tr(Dic.commander_av), GameManager.Opponent.avatar_no);
        lblOppTrophy.text = string.Format("{0:N0}", GameManager.Opponent.trophy);
        audMain.Play();
    }
    // ================================================================================
    void Update()
    {
        base.Update();
        MainContainer.alpha = ShowPercent;
    }
    // ================================================================================
}

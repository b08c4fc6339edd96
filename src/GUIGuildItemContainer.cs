/*
 * Fills one guild row in a list and lets the player join that guild. Initialize must run before a
 * click, since it stores the guild id that the join request sends.
 */
using UnityEngine;

public class GUIGuildItemContainer : MonoBehaviour
{
    private string Id;
    public UILabel lblGuildName;
    public UILabel lblGuildTrophy;
    public UILabel lblGuildMembers;
    public UISprite iconGuildAvatar;    
    public UIButton btnJoin;
    public GUIWaiting[] Waitings;

    /// <summary>
    /// Re-enabling btnJoin here undoes the disable from an earlier click when the row is reused.
    /// The member count is shown against a fixed 50, so 12 gives "12 / 50".
    /// </summary>
    public void Initialize(string id, string name, int trophy, int members, int avatar_no, bool hideWaitings)
    {
        gameObject.SetActive(true);
        Id = id;
        btnJoin.isEnabled = true;
        lblGuildName.text = GUIManager.LangFix(name);
        lblGuildTrophy.text = string.Format("{0:N0}", trophy);
        lblGuildMembers.text = string.Format("{0} / 50", members);
        iconGuildAvatar.spriteName = string.Format("guild flag ({0})", avatar_no);

        foreach (GUIWaiting waiting in Waitings)
        {
            waiting.gameObject.SetActive(!hideWaitings);
        }
    }

    public void btnJoin_Clicked()
    {
        // The button stays disabled while the request runs, so it can't be pressed twice. When the
        // request's callback runs, the guilds section switches to the inside-guild view.
        btnJoin.isEnabled = false;

        PacketManager.GuildChange(Id, true, delegate (string body)
        {
            GUIManager.Section<WidgetGuilds>().GotoInsideGuild();
        });
    }
}

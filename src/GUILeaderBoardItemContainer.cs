/*
 * Fills one leaderboard row with rank, name, level, score and avatar, and keeps the player's id in
 * Id.
 */
using UnityEngine;

public class GUILeaderBoardItemContainer : MonoBehaviour
{
    public UILabel lblNo;
    public UILabel lblClientName;
    public UILabel lblClientScore;
    public UILabel lblClientLevel;
    public UISprite iconClientAvatar;
    public UISprite iconOnline;
    public GUIWaiting[] Waitings;
	internal string Id =string.Empty;

	public void Initialize(int no, string id, string name, int score, int xp, int avatar_no, bool hideWaitings)
    {
		Id = id;
        gameObject.SetActive(true);
        // A no of zero or less leaves lblNo untouched, so earlier text on a reused row stays; 3
        // shows ".3". Level is derived from xp, not passed in.
        if (no > 0)
        {
            lblNo.text = string.Format(".{0}",no);
        }

        lblClientName.text = GUIManager.LangFix(name);
        lblClientLevel.text = CommonDB.XPToLevel(xp).ToString();
        lblClientScore.text = string.Format("{0:N0}", score);
        iconClientAvatar.spriteName = string.Format("avatar ({0})", avatar_no);

        foreach (GUIWaiting waiting in Waitings)
        {
            waiting.gameObject.SetActive(!hideWaitings);
        }

        // iconOnline is optional; when present, it is reset to the offline color on every
        // Initialize.
        if (iconOnline != null)
        {
            iconOnline.color = GameColors.Me.OffLine;
        }
    }
}

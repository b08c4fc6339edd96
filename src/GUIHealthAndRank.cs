/*
 * Places a rank icon and health bar over a game unit and pulses the stat icon. SetAnchors converts
 * a screen-pixel position into this widget's local position.
 */
using UnityEngine;

public class GUIHealthAndRank : MonoBehaviour
{
    public UISprite IconStat;
    public UISprite IconRank;
    public UIProgressBar prgHealth;
    UIWidget MyWidget;
    GameUnit MyUnit;
    
    public void Initialize(GameUnit myUnit, int rank)
    {
        MyWidget = GetComponent<UIWidget>();
        MyUnit = myUnit;
        gameObject.SetActive(true);

        IconRank.spriteName = string.Format(GameDic.tr(Dic.rank_icon), rank);
    }

    public void SetAnchors(Vector3 rankPos)
    {
        // Maps pixels to a space 780 units tall centered on the screen, with width scaled by
        // aspect ratio. A point at the screen center gives (0, 0), and the top edge gives y = 390.
        transform.localPosition = new Vector3(
            390f * Screen.width / Screen.height * ((2f * rankPos.x / Screen.width) - 1f),
            390f * ((2f * rankPos.y / Screen.height) - 1f),
            0f);
    }

    private void Update()
    {
        // Alpha swings between 0.5 and 1.5, with a period of about 3.14 seconds.
        IconStat.alpha = Mathf.Sin(2 * Time.time) * 0.5f + 1f;
    }
}

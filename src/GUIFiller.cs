/*
 * Keeps the top bar in step with the client's data. Static methods push level, name and avatar
 * into widgets held by GUIManager, and Update counts the gold and money labels toward the client's
 * values. Me is set in Awake so other code can reach the single instance.
 */
using UnityEngine;

public class GUIFiller : MonoBehaviour
{
    public static GUIFiller Me;

    private float GoldAmount = -1;
    private float MoneyAmount = -1;

    void Awake()
    {
        Me = this;
    }

     public static void UpdateClientLevel()
    {
        GUIManager.Me.TopWidget.lblClientLevel.text= string.Format("{0:N0}", CommonDB.XPToLevel(GameManager.Client.xp));
        GUIManager.Me.TopWidget.prgLevel.value = CommonDB.LevelPercent(GameManager.Client.xp);
    }

     public static void UpdateClientName()
     {
         string NameFixed = GUIManager.LangFix(GameManager.Client.name);
         GUIManager.Me.TopWidget.lblClientName.text = NameFixed;
         GUIManager.Popup<WidgetClientProperties>().lblClientName.text = NameFixed;
     }
     
     public static void UpdateClientAvatar()
     {
         // The avatar number is formatted into a translated sprite-name pattern, and the same name
         // goes to the home section and to both popups.
         string avatarIcon = string.Format(GameDic.tr(Dic.commander_av), GameManager.Client.avatar_no);
         GUIManager.Section<WidgetHome>().iconAvatar.spriteName = avatarIcon;
         GUIManager.Popup<WidgetLeaderBoard>().iconAvatar.spriteName = avatarIcon;
         GUIManager.Popup<WidgetClientProperties>().iconAvatar.spriteName = avatarIcon;
     }

     public static void UpdateClientVIPAccount()
     {
        
     }

    void Update()
    {
        // Each frame closes a share of the gap: at 60 fps that is about a sixth, so going from 0
        // toward 1000 the first frame shows about 167. Starting at -1 makes the first frames count
        // up.
        MoneyAmount = Mathf.Lerp(MoneyAmount, GameManager.Client.money, Time.deltaTime * 10);
        GoldAmount = Mathf.Lerp(GoldAmount, GameManager.Client.gold, Time.deltaTime * 10);

        // Within 5 of the target the value snaps to it, so the label ends on the exact number.
        if (Mathf.Abs(MoneyAmount - GameManager.Client.money) < 5)
        {
            MoneyAmount = GameManager.Client.money;
        }
        if (Mathf.Abs(GoldAmount - GameManager.Client.gold) < 5)
        {
            GoldAmount = GameManager.Client.gold;
        }

        GUIManager.Me.TopWidget.lblMoney.text=  string.Format("{0:N0}", MoneyAmount);
        GUIManager.Me.TopWidget.lblGold.text = string.Format("{0:N0}", GoldAmount);
    }
}

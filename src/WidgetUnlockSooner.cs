/*
 * Unlock popup that reads an id and a type index from its widget data and prices the unlock from
 * the player's level and CommonDB.UnlockGoldPerLevel. It shows the cost in the enough or
 * not-enough gold colour and plays clipStart through an AudioSource it adds in Start. Each frame
 * the center container's alpha follows ShowPercent.
 */
using UnityEngine;


public class WidgetUnlockSooner : MenuWidget
{
    public UILabel lblMain;
    public UILabel lblCost;
    UIWidget Container;
    public AudioClip clipStart;

    int UID;
    Type MyType;
    enum Type { UnlockBike, UnlockOnline }
    int Cost;

    AudioSource audMain;


    void Start()
    {
        Container = transform.Find("Center Container").GetComponent<UIWidget>();
        audMain = gameObject.AddComponent<AudioSource>();
        audMain.clip = clipStart;
        audMain.playOnAwake = false;
        audMain.loop = false;
    }

    void Update()
    {
        base.Update();
        Container.alpha = ShowPercent;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // Reads entries 0 and 1 of widgetData as filled by base.SetData. The second is an integer
        // in the order of Type, where 0 is UnlockBike and 1 is UnlockOnline.
        UID = int.Parse(widgetData[0]);
        MyType = (Type)int.Parse(widgetData[1]);

        GameClient client = GameManager.Client;
        int lvl = CommonDB.XPToLevel(client.xp);
        int nxtLvl = 0;
        string lblText = string.Empty;

        Cost = (nxtLvl - lvl) * CommonDB.UnlockGoldPerLevel;

        lblMain.text = string.Format(lblText.Replace("#", "\n"), nxtLvl);
        lblCost.text = string.Format("{0:N0}", Cost);
        if (client.gold < Cost)
            lblCost.color = GameColors.Me.NotEnoughGold;
        else
            lblCost.color = GameColors.Me.EnoughGold;

        audMain.Play();
    }

    public void btnUnlock_Clicked()
    {
        GameClient client = GameManager.Client;
    }
}

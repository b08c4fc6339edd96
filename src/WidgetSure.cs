/*
 * Confirmation popup: the caller sets MyType and ItemId before showing it, and Yes closes it and
 * then runs the action for that type. SetData plays the attached AudioSource unless the splash
 * screen is active.
 */
using System;
using UnityEngine;

public class WidgetSure : MenuWidget
{
    public enum Type
    {
        ExchangeMoney,
        BuyChest,
        HurryChest
    }

    public UILabel lblHeader;
    public UILabel lblContent;
    public UILabel lblAmount;
    public AudioClip clipExchangeMoney;

    UIWidget CenterContainer;
    internal Type MyType;
    internal int ItemId;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        if (!GUIManager.Section<WidgetSplashScreen>().isActiveAndEnabled)
        {
            GetComponent<AudioSource>().Play();
        }

    }

    public void btnYes_Clicked()
    {
        // The popup closes before the action runs.
        GUIManager.GoBacK();

        switch (MyType)
        {
            case Type.ExchangeMoney:
                // Sends the exchange for ItemId and plays the exchange sound.
                PacketManager.ShopExGold(ItemId);
                AudioManager.Me.PlaySound(clipExchangeMoney);
                break;
            case Type.BuyChest:
                // A chest purchase hands ItemId to the chest-opening effect.
                GUIManager.Me.OpeningChestEffect.StartOpening(ItemId, -1,true);

                break;
            case Type.HurryChest:
                break;

        }
    }

    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}

/*
 * Drives one card in the card screens and in missions. Initialize fills sprites and labels from
 * CommonDB and the client's unit data, picks a layout by Type, then grows the card in with the
 * ShowCard coroutine; Hide shrinks it with HideCard. Clicked routes by Type: store cards open the
 * shared info panel, deck cards open it through the matching store card, a card awaiting a click
 * becomes the unit shown in that panel and the deck is sent, and request cards pass their UID on.
 * For mission cards, Update compares the mission score with the card cost each frame, and together
 * with OnPress turns an upward drag into a call that starts moving the card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardMain : MonoBehaviour
{
    /// <summary>
    /// The Type chooses the layout in Initialize, the sound in ShowCard, the action in Clicked and
    /// the per-frame behaviour in Update.
    /// </summary>
    public enum Type
    {
        CardStore = 0,
        CardDeck = 1,
        AwaitingForClick = 2,
        MissionAction = 3,
        MissionActionNext = 4,
        Arena = 5,
        Request = 6,
    }

    public enum Rarity
    {
        None = 0,
        Common = 1,
        Rare = 2,
        Epic = 4,
        Legendary = 8,
        NotUsed = 16,
    }

    public UIButton btnMain;
    public UISprite iconBack;
    public UISprite iconRank;
    public UISprite iconMain;
    public UILabel lblName;
    public UILabel lblNameFull;
    public UILabel lblParts;
    public UILabel lblMissionScore;
    public UISprite iconFadeFront;
    public UISprite iconFillFront;
    public UISprite iconSpinner;
    public GUIFadingHollow fadingHollow;
    public GameObject objUpgradeHollow;
    public AnimationCurve curvShowScale;
    public AnimationCurve curvHideScale;
    /// <summary>
    /// x is the animation speed, since the curve position advances by x per second (4 takes about
    /// 0.25 s); y scales the whole card.
    /// </summary>
    public Vector2 ScaleAdjust;
    public GameObject objNorouzCoin;

    /// <summary>
    /// Slot index handed on when a mission card starts moving; -1 when none is given.
    /// </summary>
    private int CardSlot;

    public AnimationCurve curvShaking;
    private Type _MyType;

    /// <summary>
    /// -1 marks an empty placeholder card with no unit behind it.
    /// </summary>
    internal int UID;

    internal CommonDB.UnitData MyDbUnit;
    internal GameClient.ClientUnit MyClUnit;
    UIPanel MyPanel;
    /// <summary>
    /// Set by OnPress for mission cards. InitPos is the pointer position at the press and is used
    /// to measure the drag in Update.
    /// </summary>
    bool IsPressed;
    Vector3 InitPos;

    /// <summary>
    /// Applied only while showing; HideCard does not use it.
    /// </summary>
    internal float FinalScale = 1;

    public Type MyType
    {
        get { return _MyType; }
        set
        {
            // Only AwaitingForClick shows the fading hollow here; mission cards switch it
            // themselves in Update.
            _MyType = value;
            switch (_MyType)
            {
                case Type.AwaitingForClick:
                    fadingHollow.gameObject.SetActive(true);
                    break;
                default:
                    fadingHollow.gameObject.SetActive(false);
                    break;
            }
        }
    }

    public void BringToFront()
    {
        // The panel is looked up lazily because these methods can be called before Initialize has
        // cached it.
        if (MyPanel == null)
        {
            MyPanel = GetComponent<UIPanel>();
        }
        MyPanel.sortingOrder = 10;
    }

    public void SendToBack()
    {
        if (MyPanel == null)
        {
            MyPanel = GetComponent<UIPanel>();
        }
        MyPanel.sortingOrder = 0;
    }

    public void Initialize(int uid, Type myType, int slot = -1)
    {
        MyType = myType;
        UID = uid;
        CardSlot = slot;

        objUpgradeHollow.SetActive(false);

        MyPanel = GetComponent<UIPanel>();

        // Only mission cards fill this in Update; the others keep it empty.
        iconFillFront.fillAmount = 0;

        // Placeholder card: only the back sprite stays, set to the empty card.
        if (UID == -1)
        {
            iconBack.spriteName = "Card None";
            iconRank.gameObject.SetActive(false);
            iconFadeFront.gameObject.SetActive(false);
            iconMain.gameObject.SetActive(false);
            lblName.gameObject.SetActive(false);
            lblNameFull.gameObject.SetActive(false);
            lblParts.gameObject.SetActive(false);
            lblMissionScore.gameObject.SetActive(false);
            iconSpinner.gameObject.SetActive(false);
        }
        else
        {
            MyDbUnit = CommonDB.AllUnits[uid];
            MyClUnit = GameManager.Client.units_data[uid];

            iconRank.gameObject.SetActive(true);
            iconMain.gameObject.SetActive(true);
            lblName.gameObject.SetActive(true);
            lblParts.gameObject.SetActive(true);
            lblMissionScore.gameObject.SetActive(true);

            iconRank.spriteName = string.Format(GameDic.tr(Dic.rank_icon), MyClUnit.Level);
            iconMain.spriteName = string.Format("Card ({0})", MyDbUnit.SprNo);
            lblName.text = lblNameFull.text = MyDbUnit.Name;

            // Below level 18 the label shows parts held over parts needed for the next level, so
            // Level 5 with 12 parts shows 12 over LevelToParts(6). At 18 or above it shows a dash.
            if (MyClUnit.Level < 18)
            {
                lblParts.text = string.Format("{0}/{1}", MyClUnit.Parts, CommonDB.LevelToParts(MyClUnit.Level + 1));
            }
            else
            {
                lblParts.text = "-";
            }

            // Shows CardCost divided by 100 and rounded; for example, 340 shows 3.
            lblMissionScore.text = string.Format("{0}", Mathf.RoundToInt(MyDbUnit.CardCost * 0.01f));

            // A unit that is not owned (level 0) or whose release version is newer than the
            // running game is covered and its collider disabled, so it takes no clicks.
            if (MyClUnit.Level == 0 || MyDbUnit.ReleaseVer > GameManager.Me.Version)
            {
                iconFadeFront.gameObject.SetActive(true);
                GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                iconFadeFront.gameObject.SetActive(false);
                GetComponent<BoxCollider>().enabled = true;
            }

            // AwaitingForClick has no case, so it keeps the visibility set above and whatever back
            // sprite it already had.
            switch (MyType)
            {
                case Type.CardStore:
                    iconFadeFront.spriteName = iconBack.spriteName = "Card Alt " + MyDbUnit.UnitType.ToString();
                    lblName.gameObject.SetActive(true);
                    iconRank.gameObject.SetActive(true);
                    lblNameFull.gameObject.SetActive(false);
                    lblParts.gameObject.SetActive(true);
                    iconSpinner.gameObject.SetActive(true);
                    iconMain.transform.localPosition = new Vector3(0, 0, 0);
                    break;
                case Type.CardDeck:
                case Type.MissionAction:
                case Type.MissionActionNext:
                case Type.Arena:
                case Type.Request:
                    iconFadeFront.spriteName = iconBack.spriteName = "Card Template " + MyDbUnit.UnitType.ToString();
                    lblName.gameObject.SetActive(false);
                    lblNameFull.gameObject.SetActive(true);
                    lblParts.gameObject.SetActive(false);
                    iconRank.gameObject.SetActive(false);
                    iconSpinner.gameObject.SetActive(false);
                    iconMain.transform.localPosition = new Vector3(0, -20, 0);
                    break;
            }
        }

        btnMain.normalSprite = iconBack.spriteName;

        // Starts at zero scale so that ShowCard grows it from nothing.
        transform.localScale = Vector3.zero;

        if (CommonDB.SpecialEvent == "Noruz")
        {
            objNorouzCoin.SetActive(true);
        }
        else
        {
            objNorouzCoin.SetActive(false);
        }

        // A coroutine can only start on an active object, so activation comes first.
        gameObject.SetActive(true);

        StartCoroutine(ShowCard());
    }

    public void Hide()
    {
        // An inactive card cannot start the coroutine, so it is left as it is.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(HideCard());
        }
    }

    IEnumerator ShowCard()
    {
        // Only deck cards and mission cards play the show sound.
        if (MyType == Type.CardDeck || MyType == Type.MissionAction)
        {
            GetComponent<AudioSource>().Play();
        }

        // percent can pass 1 on the last frame, and the curve is still evaluated there. At
        // ScaleAdjust.x 2 and 60 frames per second the loop runs about 30 frames.
        var percent = 0f;
        do
        {
            percent += Time.deltaTime * ScaleAdjust.x;
            transform.localScale = new Vector3(1, 1, 1) * ScaleAdjust.y * curvShowScale.Evaluate(percent) * FinalScale;
            yield return null;
        } while (percent < 1);

        yield return null;
    }

    IEnumerator HideCard()
    {
        var percent = 0f;
        do
        {
            objUpgradeHollow.SetActive(false);
            percent += Time.deltaTime * ScaleAdjust.x;
            transform.localScale = new Vector3(1, 1, 1) * (ScaleAdjust.y * curvHideScale.Evaluate(percent));
            yield return null;
        } while (percent < 1);
        yield return null;
    }

    public void Clicked()
    {
        var wdgCard = GUIManager.Section<WidgetCards>();

        switch (MyType)
        {
            case Type.CardStore:
                ShowCardInfo();
                break;
            case Type.CardDeck:
                // Opens the info panel from the store card with the same UID; the inner break
                // stops at the first match.
                foreach (var card in wdgCard.StoreCards)
                {
                    if (card.UID == UID)
                    {
                        card.ShowCardInfo();
                        break;
                    }
                }
                break;
            case Type.AwaitingForClick:
                // Turns this awaiting card into a deck card for the unit now shown in the info
                // panel, closes the panel and sends the updated deck.
                Initialize(wdgCard.MyCardInfo.MyCard.UID, Type.CardDeck, -1);
                wdgCard.MyCardInfo.Hide();
                PacketManager.UpdateDeck(wdgCard.DeckCards);
                break;
            case Type.Request:
                WidgetRequestCard.SelectCard(UID, transform.localPosition);
                break;
        }
    }

    void ShowCardInfo()
    {
        var wdgCard = GUIManager.Section<WidgetCards>();

        // Every store card goes back first so that only this one ends up in front.
        foreach (var card in wdgCard.StoreCards)
        {
            card.SendToBack();
        }
        BringToFront();

        wdgCard.MyCardInfo.Hide();
        wdgCard.MyCardInfo.Show(this);
        // The scroll target x is the card's negated x, capped at 30: a card at x 100 gives -100,
        // and a card at x -50 gives 30.
        wdgCard.ScrollSpring.target = new Vector3(Mathf.Min(30, -transform.localPosition.x), -wdgCard.MyCardInfo.transform.localPosition.y, 0);
        wdgCard.ScrollSpring.enabled = true;
    }

    void Update()
    {
        if (MyType == Type.AwaitingForClick)
        {
            // The phase is offset by x / 200, so cards at different positions do not shake in
            // step.
            transform.localEulerAngles = new Vector3(0, 0, 1 * curvShaking.Evaluate(Time.time * 4 + transform.localPosition.x / 200));
        }
        else if (MyType == Type.MissionAction)
        {
            // A drag can only start while the score covers the card's cost.
            if (IsPressed && MissionManager.MissionScore >= MyDbUnit.CardCost)
            {
                var diff = Input.mousePosition - InitPos;
                // This needs an upward drag of more than 10% of screen height, such as 108 pixels
                // on a 1080-pixel screen. Clearing IsPressed makes it fire once per press.
                if (diff.y > Screen.height * 0.1f)
                {
                    MissionManager.Me.wdgMissionAction.MovingCard.StartMoving(CardSlot, MyDbUnit);
                    GUIManager.Me.FreeTouch.DoPressEvent(true);
                    IsPressed = false;
                }
            }

            // The cover shrinks as the score grows: score 30 with cost 120 gives 1 - 0.25 = 0.75,
            // and any score at or above the cost gives 0.
            iconFillFront.fillAmount = 1 - Mathf.Clamp01(MissionManager.MissionScore / (float)MyDbUnit.CardCost);

            if (MissionManager.MissionScore >= MyDbUnit.CardCost)
            {
                // The active checks avoid calling SetActive on every frame.
                if (!fadingHollow.gameObject.activeInHierarchy)
                {
                    fadingHollow.gameObject.SetActive(true);
                }
                transform.localEulerAngles = new Vector3(0, 0, 1 * curvShaking.Evaluate(Time.time * 4 + transform.localPosition.x / 200));
            }
            else
            {
                if (fadingHollow.gameObject.activeInHierarchy)
                {
                    fadingHollow.gameObject.SetActive(false);
                }
                transform.localEulerAngles = Vector3.zero;
            }
        }

        // Shows the upgrade glow on store cards that already hold enough parts for the next level;
        // an empty placeholder (uid -1) has no unit.
        if (UID != -1 && MyClUnit.Level < 18 && MyType == Type.CardStore && MyClUnit.Parts >= CommonDB.LevelToParts(MyClUnit.Level + 1))
        {
            if (!objUpgradeHollow.activeInHierarchy) objUpgradeHollow.SetActive(true);
        }
        else
        {
            if (objUpgradeHollow.activeInHierarchy) objUpgradeHollow.SetActive(false);
        }
    }

    /// <summary>
    /// Only mission cards react. Each press or release stores the state and pointer position and
    /// sends DoPressEvent(false) to FreeTouch.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (MyType == Type.MissionAction)
        {
            IsPressed = pressed;
            InitPos = Input.mousePosition;
            GUIManager.Me.FreeTouch.DoPressEvent(false);
        }
    }
}

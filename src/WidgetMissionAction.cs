/*
 * Drives the in-match overlay: it deals a shuffled eight-card deck into four hand slots plus a
 * preview card, and each frame refreshes the countdown, score bar, health bars, advance bars and
 * panel slide-in from MissionManager state. Start must run first, since it builds the card objects
 * and caches the containers and their anchor offsets that SetData and Update rely on. SetData
 * resets the per-match state and starts the dealing coroutine, which fills each slot through
 * ShowNextCard; that call also picks the next preview. Update compares stored line-cross counts
 * with the live ones to fire the blood effects once per drop, and calls UpdateGUIInfo when the
 * base flag UpdateOnSecond is set.
 */
using System.Collections;
using UnityEngine;

// ================================================================================
public class WidgetMissionAction : MenuWidget
{
    public GUIMovingCard MovingCard;
    public GameObject objMovingHand;
    public UIButton btnClose;

    public UISprite iconPlayerAvatar;
    public UISprite iconOppAvatar;
    public UIProgressBar prgPlayer;
    public UIProgressBar prgOpponent;
    public UILabel lblPlayerName;
    public UILabel lblOppName;
    public UILabel lblPlayerTrophy;
    public UILabel lblOppTrophy;

    public UIProgressBar prgPlayerHealth;
    public UIProgressBar prgOppHealth;

    public ParticleSystem EffPlayerBlood;
    public ParticleSystem EffOppBlood;
    public ParticleSystem EffPlayerHealth;
    public ParticleSystem EffOppHealth;
    /// <summary>
    /// Indexed by a line-cross count minus one, so it needs at least as many entries as the highest
    /// count the match reaches.
    /// </summary>
    public Color[] HealthColors;

    public UILabel lblWaiting4Opponent;
    public UILabel lblTimer;
    public UILabel lblMissionScore;
    public GameObject obj2XScore;
    public UISprite spr2XFade;
    public AnimationCurve curv2X;            

    public AnimationCurve curvProgress;      
    public GUIMissionActionStarting MissionStarting;
    public UISprite prgScore;
    public GameObject objNorouzCoin;

    private UIWidget LeftContainer;
    private UIWidget RightContainer;
    private UIWidget MainContainer;
    private UIWidget BottomContainer;
    private UIWidget TopContainer;
    /// <summary>
    /// Anchor offsets read once in Start; Update multiplies them by ShowPercent to slide each panel
    /// in and out.
    /// </summary>
    private int InitValueLeft;
    private int InitValueRight;
    private int InitValueBottom;
    private int InitValueTop;
    private CardMain[] BottomCards = new CardMain[4];
    private CardMain NextCard;
    /// <summary>
    /// RandomDeck holds the shuffled card IDs, and BottomCardNo is the deck position of the card
    /// shown in NextCard, which is the card dealt into the next freed slot.
    /// </summary>
    internal int[] RandomDeck = new int[8];
    private int BottomCardNo;

    /// <summary>
    /// Line-cross counts as of the last frame; a live count below these triggers the blood effect
    /// and a health color change.
    /// </summary>
    private int PlayerLineCrossOld;                 
    private int OppLineCrossOld;
    private Vector3 Unity3;     
    // ================================================================================
    void Start()
    {
        LeftContainer = transform.Find("Left Container").GetComponent<UIWidget>();
        RightContainer = transform.Find("Right Container").GetComponent<UIWidget>();
        BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();
        MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();
        TopContainer = transform.Find("Top Container").GetComponent<UIWidget>();
        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;
        InitValueTop = TopContainer.bottomAnchor.absolute;
        // Slots sit 140 units apart at x -255, -115, 25 and 165, and stay hidden until dealt.
        for (int i = 0; i < BottomCards.Length; i++)
        {           
            var card = Instantiate(GUIManager.Me.SampleCard.gameObject, BottomContainer.transform).GetComponent<CardMain>();
            card.transform.localScale = new Vector3(1, 1, 1);
            card.transform.localPosition = new Vector3(-255 + i * 140, 20, 0);
            card.FinalScale = 0.7f;
            card.gameObject.SetActive(false);
            BottomCards[i] = card;
        }
        // The preview sits right of the row at x 300 and ends smaller than the slots (0.55 against
        // 0.7).
        NextCard = Instantiate(GUIManager.Me.SampleCard.gameObject, BottomContainer.transform).GetComponent<CardMain>();
        NextCard.transform.localScale = new Vector3(1, 1, 1);
        NextCard.FinalScale = 0.55f;
        NextCard.transform.localPosition = new Vector3(300, 0, 0);
        NextCard.gameObject.SetActive(false);

        // ---
        objMovingHand.SetActive(false);        
        Unity3 = new Vector3(1, 1, 1);              
        obj2XScore.SetActive(false);            
        spr2XFade.gameObject.SetActive(false);
    }
    // ================================================================================
    IEnumerator InitBottomCards()
    {
        BottomCardNo = 0;
        // Requires deck_data to hold at least eight entries; only the first eight are used.
        for (int i = 0; i < 8; i++)
        {
            RandomDeck[i] = GameManager.Client.deck_data[i].CardID;
        }
        // Shuffles in place: each position swaps with a random one from itself to the end, since
        // Random.Range with ints excludes its upper bound of 8.
        for (int i = 0; i < 8; i++)
        {
            var temp = RandomDeck[i];
            int randomIndex = Random.Range(i, 8);
            RandomDeck[i] = RandomDeck[randomIndex];
            RandomDeck[randomIndex] = temp;
        }
        // Hides every slot and the preview before the short pause, so a restarted match deals onto
        // an empty row.
        for (int i = 0; i < BottomCards.Length; i++)
        {
            BottomCards[i].transform.gameObject.SetActive(false);
        }
        NextCard.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        // Deals 0.05 seconds apart; each ShowNextCard call moves BottomCardNo on to a new preview.
        for (int i = 0; i < BottomCards.Length; i++)
        {
            ShowNextCard(i);
            yield return new WaitForSeconds(0.05f);
        }
        yield return null;
    }
    // ================================================================================
    public void ShowNextCard(int oldCardSlot)
    {
        // Puts the card at BottomCardNo, the one the preview was showing, into the slot, then
        // searches forward for a new preview.
        BottomCards[oldCardSlot].Initialize(RandomDeck[BottomCardNo], CardMain.Type.MissionAction, oldCardSlot);
        // Steps through at most eight positions, wrapping from 7 to 0, and stops at the first card
        // ID no slot holds. Example: deck order 5, 2, 9 with BottomCardNo 0 puts 5 in the slot,
        // steps to 2, finds no slot holding it and previews 2. If every position is held, NextCard
        // keeps its old card and BottomCardNo ends back where it started.
        for (int i = 0; i < RandomDeck.Length; i++)
        {
            // Go To Next Card for BottomCard
            BottomCardNo++;
            if (BottomCardNo >= RandomDeck.Length)
            {
                BottomCardNo = 0;
            }

            // Check that the card is not on bottom cards now!
            bool notInHand = true;
            for (int j = 0; j < BottomCards.Length; j++)
            {
                // A slot with no unit yet (MyDbUnit null) never counts as holding a card.
                if (BottomCards[j].MyDbUnit != null &&
                    BottomCards[j].MyDbUnit.UID == RandomDeck[BottomCardNo])
                {
                    notInHand = false;
                }
            }
            if (notInHand == true)
            {
                NextCard.Initialize(RandomDeck[BottomCardNo], CardMain.Type.MissionActionNext, -1);
                break;
            }
        }

    }
    // ================================================================================
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        // Dealing runs as a coroutine, so the slots fill over the frames after SetData returns.
        StartCoroutine(InitBottomCards());
        MovingCard.gameObject.SetActive(false);
        iconPlayerAvatar.spriteName = string.Format(GameDic.tr(Dic.commander_av), GameManager.Client.avatar_no);
        iconOppAvatar.spriteName = string.Format(GameDic.tr(Dic.commander_av), GameManager.Opponent.avatar_no);
        lblPlayerName.text = GUIManager.LangFix(GameManager.Client.name);
        lblOppName.text = GUIManager.LangFix(GameManager.Opponent.name);
        // The player's trophy count is shown with the stake the match took (at most ten) added
        // back; the opponent's is shown as stored.
        lblPlayerTrophy.text = string.Format("{0:N0}", (GameManager.Client.trophy + PacketManager.MissionTrophyTaken));
        lblOppTrophy.text = string.Format("{0:N0}", GameManager.Opponent.trophy);

        // ---   
        PlayerLineCrossOld = MissionManager.PlayerLineCross;      
        OppLineCrossOld = MissionManager.OppLineCross;
        var mainPlayerBlood = EffPlayerHealth.main;
        var mainOppBlood = EffOppHealth.main;
        // Colors the health effects for the current count; a count of 3 picks HealthColors[2].
        mainPlayerBlood.startColor = HealthColors[PlayerLineCrossOld - 1];
        mainOppBlood.startColor = HealthColors[OppLineCrossOld - 1];
        obj2XScore.SetActive(false);           
        spr2XFade.gameObject.SetActive(false);
        // The 2x badge starts 50 times its size; Update eases it to normal scale once it appears.
        obj2XScore.transform.localScale = Unity3 * 50f;

        if ((int)GameManager.Me.DebugMode > 0)
        {
            btnClose.gameObject.SetActive(true);
        }
        else
        {
            btnClose.gameObject.SetActive(false);
        }

        if (CommonDB.SpecialEvent == "Noruz")
        {
            objNorouzCoin.SetActive(true);
        }
        else
        {
            objNorouzCoin.SetActive(false);
        }
    }
    // ================================================================================
    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
        // Shows the 2x badge once fewer than 2400 frames remain, the last minute at the timer's
        // 2400 frames per minute; the activeInHierarchy check makes the block run once.
        if (MissionManager.TotFrames > (MissionManager.MaxFrames - 2400) && !obj2XScore.activeInHierarchy)
        {
            obj2XScore.SetActive(true);       
            spr2XFade.gameObject.SetActive(true);
        }
        // ---
        if (MissionManager.TotFrames > 120)
        {
            if (!PlayerPrefs.HasKey("CardMoved"))
            {
                objMovingHand.SetActive(true);
            }
        }
    }
    // ================================================================================
    public void btnPaused_Clicked()
    {
        GUIManager.GoToSection(SECTION.Pause);
    }
    // ================================================================================
    void Update()
    {
        base.Update();
        // Example: 4000 frames left gives 4000/2400 = 1 minute and (1600)/40 = 40 seconds, shown
        // 01:40.
        var remainFrames = MissionManager.MaxFrames - MissionManager.TotFrames;
        var remainMin = (remainFrames / 2400);
        var remainSec = (remainFrames % 2400) / 40;
        lblTimer.text = string.Format("{0:00}:{1:00}", remainMin, remainSec);
        
        // Fill is the share of MaxScore reached; the label divides by 100 and floors, so a score
        // of 12345 shows 123.
        prgScore.fillAmount = (MissionManager.MissionScore / (float)CommonDB.MaxScore);
        lblMissionScore.text = string.Format("{0:N0}", Mathf.Floor(MissionManager.MissionScore * 0.01f));

        // At ShowPercent 1 each panel sits at its Start offsets, and lower values slide it out
        // while keeping its size. Example: InitValueLeft 200 with ShowPercent 0.5 gives anchors
        // -100 and 100, still 200 wide.
        LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1));
        LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * ShowPercent);
        RightContainer.leftAnchor.absolute = (int)(InitValueRight * ShowPercent);
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));
        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1));
        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * ShowPercent);
        TopContainer.bottomAnchor.absolute = (int)(InitValueTop * ShowPercent);
        TopContainer.topAnchor.absolute = (int)(InitValueTop * (ShowPercent - 1));

        MainContainer.alpha = ShowPercent;

        // ---
        if (GameManager.GameMode == Game_MODE.MissionAction)
        {
            // Player positions are multiplied by sign and opponent positions by -sign, so which x
            // direction counts as forward depends on whether this client hosts.
            float sign = 1f;
            if (!MissionManager.Host)
            {
                sign = -1f;
            }

            // Update ProgressBar ---
            var arrowPos = MissionManager.Me.ArrowLTR.transform.position.x;
            var maxOff = arrowPos;
            foreach (var unit in MissionManager.PlayerMovingUnits)
            {
                if (unit.MyDbUnitData.UnitType == MissionManager.UnitType.Building)
                    continue;
                if (sign * unit.transform.position.x > maxOff)
                {
                    maxOff = sign * unit.transform.position.x;
                }
            }
            prgPlayer.value = (arrowPos - maxOff) / (2 * arrowPos);

            maxOff = arrowPos;
            foreach (var unit in MissionManager.OpponentMovingUnits)
            {
                if (unit.MyDbUnitData.UnitType == MissionManager.UnitType.Building)
                    continue;
                if ((-sign) * unit.transform.position.x > maxOff)
                {
                    maxOff = (-sign) * unit.transform.position.x;
                }
            }
            prgOpponent.value = (arrowPos - maxOff) / (2 * arrowPos);

        }

        // ---  
        prgPlayerHealth.value = MissionManager.PlayerLineCross / 5f;
        prgOppHealth.value = MissionManager.OppLineCross / 5f;

        // ---
        if (obj2XScore.activeInHierarchy)
        {
            // Frame-rate-scaled easing from the 50x start toward normal size; the fade follows the
            // curve over global time, not time since the badge appeared.
            obj2XScore.transform.localScale = Vector3.Lerp(obj2XScore.transform.localScale, Unity3, 15 * Time.deltaTime);
            spr2XFade.alpha = curv2X.Evaluate(Time.time);
        }

        // -- 
        if (MissionManager.PlayerLineCross < PlayerLineCrossOld)
        {
            EffPlayerBlood.gameObject.SetActive(true);
            var main = EffPlayerHealth.main;
            main.startColor = HealthColors[Mathf.Max(0, MissionManager.PlayerLineCross - 1)];
            PlayerLineCrossOld = MissionManager.PlayerLineCross;
        }

        if (MissionManager.OppLineCross < OppLineCrossOld)
        {
            EffOppBlood.gameObject.SetActive(true);
            var main = EffOppHealth.main;
            main.startColor = HealthColors[Mathf.Max(0, MissionManager.OppLineCross - 1)];
            OppLineCrossOld = MissionManager.OppLineCross;
        }

        // UpdateOnSecond comes from MenuWidget; when set, the 2x-badge and hand-hint checks run
        // from here.
        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }
    }
    // ================================================================================

}

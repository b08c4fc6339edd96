/*
 * Plays the end-of-match screen: SetData reads the end reason from widget data, asks PacketManager
 * for the prize, trophy change and chest, fills the labels, and starts a victory or defeat
 * coroutine. Both sequences shrink away the health bars copied from the action overlay, bring in
 * the title sprite, hex and wings, and end by showing the OK button at a position that differs per
 * outcome. The victory path adds shines, fireworks, up to three stars and the chest backdrop, with
 * the star count set by MissionManager.OppLineCross. Update keeps the container alpha tied to
 * ShowPercent and turns the shines.
 */
using System.Collections;
using UnityEngine;

// ================================================================================
public class WidgetMissionEnding : MenuWidget
{

    private UIWidget MainContainer;

    public UISprite txtMain;
    public Transform Shine1;
    public Transform Shine2;
    public Transform[] Stars;

    public UIWidget HealthBars;
    public UIProgressBar HealthBarLeft;
    public UIProgressBar HealthBarRight;

    public UISprite iconPlayerAvatar;
    public UISprite iconOppAvatar;
    public UILabel lblPlayerName;
    public UILabel lblOppName;

    public ParticleSystem WinEffect;
    public ParticleSystem TrophyEffect;
    public ParticleSystem MoneyEffect;
    public UISprite Hex;
    public Transform WingLeft;
    public Transform WingRight;
    public UISprite BackChest;
    public Transform WheatLeft;
    public Transform WheatRight;
    public UILabel lblTrophy;
    public UILabel lblPrizeMoney;
    public UILabel lblKillMoney;

    public UISprite iconChest;
    public UILabel lblChest;

    public GameObject btnOK;
    public AnimationCurve curvWings;
    public AudioClip clipFinish1;

    public ParticleSystem[] Fireworks;
    private AudioSource audMain;

    private int MissionPrize;
    private int MissionTrophy;
    private CommonDB.ChestData MissionChest;

    // ================================================================================
    void Start()
    {
        MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();
        audMain = gameObject.AddComponent<AudioSource>();
        audMain.loop = false;
        audMain.playOnAwake = false;
    }
    // ================================================================================
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        btnOK.gameObject.SetActive(false);
        BackChest.gameObject.SetActive(false);
        // Copies the final health values, so the action overlay must still exist with its bars set
        // from the match.
        var widgetMissionAction = GUIManager.Section<WidgetMissionAction>();
        HealthBarLeft.value = widgetMissionAction.prgPlayerHealth.value;
        HealthBarRight.value = widgetMissionAction.prgOppHealth.value;

        HealthBars.transform.localPosition = new Vector3(0, 340, 0);
        HealthBars.transform.localScale = new Vector3(1, 1, 1);
        HealthBars.alpha = 1;
        HealthBars.gameObject.SetActive(true);

        iconPlayerAvatar.spriteName = string.Format(GameDic.tr(Dic.commander_av), GameManager.Client.avatar_no);
        iconOppAvatar.spriteName = string.Format(GameDic.tr(Dic.commander_av), GameManager.Opponent.avatar_no);
        lblPlayerName.text = GUIManager.LangFix(GameManager.Client.name);
        lblOppName.text = GUIManager.LangFix(GameManager.Opponent.name);
        // widgetData[0] must be the integer value of an end reason; anything that is not a number
        // makes int.Parse throw.
        var Result = (MissionManager.Mission_ENDREASON)int.Parse(widgetData[0]);
        PacketManager.MissionOnlineFinished(Result, out MissionPrize, out MissionTrophy, out MissionChest);
        MissionManager.MissionTrophy = MissionTrophy;
        // With no chest returned, the full-slot icon and text replace the chest's sprite and name.
        if (MissionChest == null)
        {
            iconChest.spriteName = "icon Chest Full";
            lblChest.text = GameDic.tr(Dic.slot_is_full);
        }
        else
        {
            iconChest.spriteName = string.Format("icon Chest Close ({0})", MissionChest.SprNo);
            lblChest.text = MissionChest.Name;
        }

        // --- 
        var Unity3n = new Vector3(1, 1, 1);
        txtMain.transform.localPosition = new Vector3(0, 0, 0);
        txtMain.transform.localScale = Unity3n * 50f;
        txtMain.alpha = 0f;

        Hex.gameObject.SetActive(false);
        Hex.transform.localScale = Unity3n * 50f;
        Hex.alpha = 0f;

        WinEffect.gameObject.SetActive(false);
        TrophyEffect.gameObject.SetActive(false);
        MoneyEffect.gameObject.SetActive(false);
        Shine1.gameObject.SetActive(false);
        Shine2.gameObject.SetActive(false);
        // Assumes Stars holds at least three entries.
        for (int i = 0; i < 3; i++)
        {
            Stars[i].gameObject.SetActive(false);
            Stars[i].localScale = Unity3n * 5f;
        }

        // Only positive changes get a plus sign; negatives keep the minus from the D format, and
        // zero shows 0.
        lblTrophy.text = string.Format("{0}{1:D}", MissionTrophy > 0 ? "+" : string.Empty, MissionTrophy);
        lblPrizeMoney.text = "+" + MissionPrize;
        lblKillMoney.text = "+" + MissionManager.MultiKillMoney;
        // Reasons outside these five start no coroutine, leaving the OK button hidden.
        switch (Result)
        {
            case MissionManager.Mission_ENDREASON.PlayerWon:
            case MissionManager.Mission_ENDREASON.OpponentTimeOut:
                StartCoroutine(PlayerWonCoroutine());
                break;

            case MissionManager.Mission_ENDREASON.TimeUp:
            case MissionManager.Mission_ENDREASON.OpponentWon:
            case MissionManager.Mission_ENDREASON.PlayerTimeOut:
                StartCoroutine(PlayerDefeatCoroutine());
                break;
        }
    }
    // ================================================================================
    void ShowFireWork(int No)
    {
        // Turning the object off before on makes it go through enabling again even if it was still
        // active from an earlier show.
        Fireworks[No].gameObject.SetActive(false);
        Fireworks[No].gameObject.SetActive(true);
    }
    // ================================================================================
    IEnumerator PlayerDefeatCoroutine()
    {
        var Vec3Unit = new Vector3(1, 1, 1);
        var Vec3VicFinalPos = new Vector3(13, 306, 0);
        AudioManager.Me.PlayDefeatMusic();

        // For one second the bars grow by 10% per second while easing toward y 220, then fade at
        // 0.1 per frame over ten frames before being hidden.
        var startTime = Time.time;
        while (Time.time < startTime + 1)
        {
            HealthBars.transform.localScale = new Vector3(1, 1, 1) * (1.0f + (Time.time - startTime) * 0.1f);
            HealthBars.transform.localPosition = Vector3.Lerp(HealthBars.transform.localPosition, new Vector3(0, 220, 0), 3 * Time.deltaTime);
            yield return null;
        }
        for (int i = 0; i < 10; i++)
        {
            HealthBars.alpha -= 0.1f;
            yield return null;
        }
        HealthBars.gameObject.SetActive(false);
        // A zero trophy change is shown as a draw rather than a defeat.
        if (MissionTrophy == 0)
        {
            txtMain.spriteName = GameDic.tr(Dic.txt_Draw);
        }
        else
        {
            txtMain.spriteName = GameDic.tr(Dic.txt_Defeat);
        }
        startTime = Time.time;
        // Alpha rises 0.02 per frame for one second, so at 60 frames per second it reaches 1 after
        // about 50 frames.
        while (Time.time < startTime + 1)
        {
            txtMain.alpha += 0.02f;
            txtMain.transform.localScale = Vector3.Lerp(txtMain.transform.localScale, Vec3Unit, 20 * Time.deltaTime);
            yield return null;
        }

        // ---
        Hex.gameObject.SetActive(true);
        // 80 steps with a 0.01-second wait each, so at least one frame per step; the wings tilt by
        // (1 - curve) times 20 degrees and the lerp factors are fixed per step rather than
        // time-scaled.
        for (int i = 0; i < 80; i++)
        {
            txtMain.transform.localPosition = Vector3.Lerp(txtMain.transform.localPosition, Vec3VicFinalPos, 0.05f);
            WingLeft.localEulerAngles = new Vector3(0, 0, (1f - curvWings.Evaluate(i / 80f)) * 20);
            WingRight.localEulerAngles = new Vector3(0, 0, (1f - curvWings.Evaluate(i / 80f)) * -20);
            Hex.transform.localScale = Vector3.Lerp(Hex.transform.localScale, Vec3Unit, 0.2f);
            Hex.alpha += 0.015f;
            yield return new WaitForSeconds(0.01f);
        }
        yield return new WaitForSeconds(0.5f);
        // On defeat the OK button sits higher, at y -150; the chest backdrop stays hidden on this
        // path.
        btnOK.transform.localPosition = new Vector3(0, -150, 0);
        btnOK.gameObject.SetActive(true);
    }
    // ================================================================================
    IEnumerator PlayerWonCoroutine()
    {
        var Vec3Unit = new Vector3(1, 1, 1);
        var Vec3VicFinalPos = new Vector3(13, 306, 0);
        AudioManager.Me.PlayVictoryMusic();

        var startTime = Time.time;
        while (Time.time < startTime + 1)
        {
            HealthBars.transform.localScale = new Vector3(1, 1, 1) * (1.0f + (Time.time - startTime) * 0.1f);
            HealthBars.transform.localPosition = Vector3.Lerp(HealthBars.transform.localPosition, new Vector3(0, 220, 0), 3 * Time.deltaTime);
            yield return null;
        }
        for (int i = 0; i < 10; i++)
        {
            HealthBars.alpha -= 0.1f;
            yield return null;
        }
        HealthBars.gameObject.SetActive(false);

        txtMain.spriteName = GameDic.tr(Dic.txt_Victory);
        Shine1.gameObject.SetActive(true);
        Shine2.gameObject.SetActive(true);
        startTime = Time.time;
        while (Time.time < startTime + 1)
        {
            txtMain.alpha += 0.02f;
            txtMain.transform.localScale = Vector3.Lerp(txtMain.transform.localScale, Vec3Unit, 20 * Time.deltaTime);
            // WinEffect switches on once, a quarter second into the title fade-in.
            if (!WinEffect.gameObject.activeInHierarchy && Time.time - startTime > 0.25f)
            {
                WinEffect.gameObject.SetActive(true);
            }
            yield return null;
        }

        // --- Fireworks
        yield return new WaitForSeconds(0.3f);
        // Fireworks start 0.3, 0.5 and 0.6 seconds after the title, so Fireworks needs at least
        // three entries.
        ShowFireWork(0);
        yield return new WaitForSeconds(0.2f);
        ShowFireWork(1);
        yield return new WaitForSeconds(0.1f);
        ShowFireWork(2);

        yield return new WaitForSeconds(0.5f);
        Hex.gameObject.SetActive(true);
        // Stars appear at steps 40, 55 and 70, and each eases from 5x to normal size on the steps
        // after.
        for (int i = 0; i < 80; i++)
        {
            txtMain.transform.localPosition = Vector3.Lerp(txtMain.transform.localPosition, Vec3VicFinalPos, 3 * Time.deltaTime);
            WingLeft.localEulerAngles = new Vector3(0, 0, curvWings.Evaluate(i / 80f) * 90);
            WingRight.localEulerAngles = new Vector3(0, 0, curvWings.Evaluate(i / 80f) * -90);
            Hex.transform.localScale = Vector3.Lerp(Hex.transform.localScale, Vec3Unit, 12 * Time.deltaTime);
            Hex.alpha += 0.015f;

            if (i == 20)
            {
                TrophyEffect.gameObject.SetActive(true);
            }
            if (i == 40)
            {
                Stars[0].gameObject.SetActive(true);
            }
            if (i == 55)
            {
                Stars[1].gameObject.SetActive(true);
            }
            if (i == 70)
            {
                Stars[2].gameObject.SetActive(true);
            }

            if (i > 40)
            {
                Stars[0].localScale = Vector3.Lerp(Stars[0].localScale, Vec3Unit, 20 * Time.deltaTime);
                if (i > 55)
                {
                    Stars[1].localScale = Vector3.Lerp(Stars[1].localScale, Vec3Unit, 20 * Time.deltaTime);
                    if (i > 70)
                    {
                        Stars[2].localScale = Vector3.Lerp(Stars[2].localScale, Vec3Unit, 20 * Time.deltaTime);
                    }
                }
            }

            // Checked every step, after the activations above, so OppLineCross 0 leaves three
            // stars, 1 or 2 leaves two, and 3 or more leaves one.
            if (MissionManager.OppLineCross >= 1)
            {
                Stars[2].gameObject.SetActive(false);
                if (MissionManager.OppLineCross >= 3)
                {
                    Stars[1].gameObject.SetActive(false);
                }
            }
            yield return new WaitForSeconds(0.01f);
        }
        BackChest.alpha = 0;
        BackChest.gameObject.SetActive(true);
        MoneyEffect.gameObject.SetActive(true);
        // 25 frames at 0.04 bring the backdrop from 0 to full alpha.
        for (int i = 0; i < 25; i++)
        {
            BackChest.alpha += 0.04f;
            yield return null;
        }
        btnOK.transform.localPosition = new Vector3(0, -303, 0);
        btnOK.gameObject.SetActive(true);
    }
    // ================================================================================
    void Update()
    {
        base.Update();
        MainContainer.alpha = ShowPercent;

        // On the splash screen the shines stop turning, but the container fade still follows
        // ShowPercent.
        if (GameManager.IsOnSplashScreen)
        {
            return;
        }

        // The shines turn in opposite directions, at 7 and 4 degrees per second.
        Shine1.Rotate(0, 0, 7.0f * Time.deltaTime, Space.Self);
        Shine2.Rotate(0, 0, -4.0f * Time.deltaTime, Space.Self);
    }
    // ================================================================================
    public void GoMainBase_Clicked()
    {
        GUIManager.GoToSection(SECTION.LoadMission, "MainBase");
    }
    // ================================================================================
    public void Restart_Clicked()
    {
        MissionManager.RestartMission();
    }
    // ================================================================================
    public void Btn2xReward_Clicked()
    {
        ShowAD();
    }
    // ================================================================================
    void ShowAD()
    {
        // Requests READ_PHONE_STATE through AndroidPlugin; a denial shows the permission_denied
        // text as a toast.
        AndroidPlugin.RequestPermission(AndroidPlugin.AndroidPermission.READ_PHONE_STATE, (bool approved) =>
        {
            if (approved)
            {
            }
            else
            {
                GUIManager.ShowToast(GameDic.tr(Dic.permission_denied), 1f);
            }
        });
    }
    // ================================================================================
}

/*
 * Drives the menu UI as a scene singleton. At startup it shows only the splash section and hides
 * every other section, subsection and popup widget. After that, static calls switch between
 * screens and keep the current section, subsection and popup in static fields. GoToSection closes
 * any subsection and sets the top bar's back and settings buttons, and GoBacK unwinds an open
 * popup before it moves between sections. In the mission-action section it turns free-touch drags
 * into card placement previews by raycasting against the level to pick a spawn point, lane or
 * build slot. The remaining helpers format localized text and durations and pick currency colours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;

public class GUIManager : MonoBehaviour
{
	//Singleton =============
	public static GUIManager Me;

    /// <summary>
    /// Must have a child named "UICamera" with a Camera, which Awake stores in GuiCamera.
    /// </summary>
    public Transform _UIRoot;
    /// <summary>
    /// Template objects that Awake deactivates so they never show themselves.
    /// </summary>
    public CardMain SampleCard;
    public UITexture MapBack;
    /// <summary>
    /// ShowGainScore clones SampleGainUI under the same parent for each score popup.
    /// </summary>
    public GUIShowScore SampleGainUI, SampleHealthReduce;

    //Search===============
    public Transform MagnifyParent, Magnify;
    /// <summary>
    /// Update eases MagnifyParent toward MagnifyPosHome on Home and toward MagnifyPosSearch on
    /// OnlineSearch or Arenas.
    /// </summary>
    public Vector3 MagnifyPosHome, MagnifyPosSearch;

    //Mission==============
    public GUIHealthAndRank SampleHealthAndRank;
    public UISprite SampleMinimapUnit;


    [Header("Sections --------------------------------------")]
    public SectionStruct[] SectionStructs;
    public SubSectionStruct[] SubSectionStructs;
    public PopupStruct[] PopupStructs;
    public GUIOpeningChest OpeningChestEffect;


    public static Camera GuiCamera;
    /// <summary>
    /// Shared navigation state. CurrentPopup is never reset to null here, so GoBacK checks whether
    /// its GameObject is active to decide if a popup is open.
    /// </summary>
    public static SectionStruct CurrentSection;
    public static SubSectionStruct CurrentSubSection;
    public static PopupStruct CurrentPopup;

    [Header("Widgets --------------------------------------------")]
    public GUITopContainer TopWidget;
    public GUIFreeTouch FreeTouch;
    public WidgetToast ToastScreen;
    public GUILoadingAd LoadingAd;

    //---------------------------Effects
    public Material matSpawnEffect;
    /// <summary>
    /// FreeTouch_Move writes one of these two colours into matSpawnEffect every drag frame,
    /// depending on MovingCard.CanSpawn.
    /// </summary>
    public Color colSpawnOK;
    public Color colSpawnBlock;



    //=============================================================================
    #region "Initialization"
    //=============================================================================

    void Awake()
    {
        Me = this;

        // Throws if _UIRoot has no "UICamera" child or that child has no Camera.
        GuiCamera = _UIRoot.Find("UICamera").GetComponent<Camera>();
        SampleCard.gameObject.SetActive(false);
        SampleHealthAndRank.gameObject.SetActive(false);
        SampleMinimapUnit.gameObject.SetActive(false);
        OpeningChestEffect.gameObject.SetActive(false);
    }

    void Start()
    {
        // Every widget is deactivated here, then Initialization reactivates each one and calls
        // Hide. The splash section is the only one not hidden, and GoToSection then makes it
        // current.
        foreach (var item in SectionStructs)
            item.SectionWidget.gameObject.SetActive(false);
        foreach (var item in SubSectionStructs)
            item.SubSectionWidget.gameObject.SetActive(false);
        foreach (var item in PopupStructs)
            item.PopupWidget.gameObject.SetActive(false);

        Initialization();
        GoToSection(SECTION.SplashScreen, string.Empty);
    }

    void Initialization()
    {
        foreach (var item in SectionStructs)
        {
            item.SectionWidget.gameObject.SetActive(true);
            if (item.Section != SECTION.SplashScreen)
                item.SectionWidget.Hide();
        }
        foreach (var item in SubSectionStructs)
        {
            item.SubSectionWidget.gameObject.SetActive(true);
            item.SubSectionWidget.Hide();
        }
        foreach (var item in PopupStructs)
        {
            item.PopupWidget.gameObject.SetActive(true);
            item.PopupWidget.Hide();
        }
    }

    #endregion

	
	//=============================================================================
	#region "Screens & Popups"
	//=============================================================================

	public static void GoToSection(SECTION section, string additionalData = "")
	{
        // A repeat request for the current section changes nothing: the subsection is not closed
        // and the top bar is left as it is.
        if (CurrentSection != null && section == CurrentSection.Section)
            return;
	    // Closes whatever subsection is open. CurrentSubSection ends up null unless a struct is
	    // registered for SUBSECTION.None.
	    GoToSubSection(SUBSECTION.None, string.Empty);

        SECTION lastScreen = SECTION.Home;
        if (CurrentSection != null)
            lastScreen = CurrentSection.Section;
        foreach (SectionStruct item in Me.SectionStructs)
        {
            if (item.Section != section)
                item.SectionWidget.Hide();
        }

        // On the first call there is no current section yet, so the first array entry stands in to
        // supply the delay below.
        if (CurrentSection == null)
            CurrentSection = Me.SectionStructs[0];
        foreach (SectionStruct item in Me.SectionStructs)
        {
            if (item.Section == section)
            {
                // The delay comes from the outgoing section's multiplier. For example, a
                // multiplier of 2 delays the new section's Show by 0.5. If no struct matches the
                // requested section, CurrentSection keeps its old value.
                float delay = 1.0f / CurrentSection.SectionWidget.AnimationTimeMultiplyer;
                item.SectionWidget.Show(delay, additionalData);
                CurrentSection = item;
            }
        }

        // Home shows the settings button and hides back. Every other section does the reverse.
        switch (CurrentSection.Section)
		{
        default:
            Me.TopWidget.btnBack.gameObject.SetActive(true);
            Me.TopWidget.btnSetting.gameObject.SetActive(false);
            break;
        case SECTION.Home:
            Me.TopWidget.btnBack.gameObject.SetActive(false);
            Me.TopWidget.btnSetting.gameObject.SetActive(true);
            break;
		}
    }

	public static void GoToSubSection(SUBSECTION subSection, string serializedData)
    {
        // Every subsection is hidden first. At most the last one matching the request becomes
        // current.
        SubSectionStruct lastSubSection = CurrentSubSection;
        foreach (SubSectionStruct item in Me.SubSectionStructs)
            item.SubSectionWidget.Hide();

        CurrentSubSection = null;
        foreach (SubSectionStruct item in Me.SubSectionStructs)
            if (item.SubSection == subSection)
            {
                CurrentSubSection = item;

                // A subsection opened with none before it shows at once. Otherwise the delay is 1
                // divided by the incoming widget's multiplier.
                float delay = 0;
                if (lastSubSection != null)
                    delay = 1.0f / item.SubSectionWidget.AnimationTimeMultiplyer;

                item.SubSectionWidget.Show(delay, serializedData);
            }
    }

    public static void ShowSureMessage(string header, string content, string insideContent, int amount, WidgetSure.Type type, int itemId)
    {
        WidgetSure w = Popup<WidgetSure>();
        w.lblHeader.text = header;
        // The content argument is a format string whose {0} receives insideContent. The amount
        // gets group separators, so 12345 becomes "12,345" under an invariant-style culture.
        w.lblContent.text = string.Format(content, insideContent);
        w.lblAmount.text = string.Format("{0:N0}", amount);
        w.MyType = type;
        w.ItemId = itemId;
        // The widget is filled before it is shown so Show sees the new labels and item.
        ShowPopupMessage(POPUP.Sure, string.Empty);
    }

    public static void ShowPopupMessage(POPUP popupMessage, string serializedData = "")
    {
        // For any language other than Fa, a request for the Shop popup is redirected to the ShopEn
        // popup.
        if (popupMessage == POPUP.Shop && GameDic.CurEnumLang != EnumLangs.Fa)
            popupMessage = POPUP.ShopEn;

        POPUP lastPopup = POPUP.None;
        if (CurrentPopup != null)
            lastPopup = CurrentPopup.Popup;

        // Other open popups are not hidden here. If nothing matches, CurrentPopup keeps its
        // previous value.
        foreach (var item in Me.PopupStructs)
        {
            if (item.Popup == popupMessage)
            {
                CurrentPopup = item;
				item.PopupWidget.gameObject.SetActive(true);
                item.PopupWidget.Show(0, serializedData);
            }
        }
    }

	/// <summary>
	/// Instance wrapper so the static GoBacK can be wired from a scene object.
	/// </summary>
	public void GoBack()
	{
		GoBacK();
	}

    public static void GoBacK()
    {
        // Priority order: an open popup is closed first and either its BackPopup or any other
        // still-active popup is shown again. Otherwise Home asks to exit, and any other section
        // goes to its BackSection if one is set.
        SectionStruct section = CurrentSection;
        PopupStruct popup = CurrentPopup;

        if (popup != null && popup.PopupWidget.gameObject.activeInHierarchy)
        {
            popup.PopupWidget.Hide();
            if (popup.BackPopup != POPUP.None)
                ShowPopupMessage(popup.BackPopup, string.Empty);
            else
                foreach (PopupStruct item in Me.PopupStructs)
                    if (item != popup && item.PopupWidget.gameObject.activeInHierarchy)
                        ShowPopupMessage(item.Popup, string.Empty);
        }
        else if (section.Section == SECTION.Home)
            ShowPopupMessage(POPUP.Exit, string.Empty);
        else if (section.BackSection != SECTION.None)
            GoToSection(section.BackSection, string.Empty);
    }

    #region "GetWidgets"
    //---------- GetWidgets
    public static T Section<T>() where T : class
    {
        // Linear scan that returns the first widget castable to T, or null when none is.
        foreach (var item in Me.SectionStructs)
            if ((item.SectionWidget as T) != null)
                return (item.SectionWidget as T);
        return null;
    }
    public static T SubSection<T>() where T : class
    {
        foreach (var item in Me.SubSectionStructs)
            if ((item.SubSectionWidget as T) != null)
                return (item.SubSectionWidget as T);
        return null;
    }
    public static T Popup<T>() where T : class
    {
        foreach (var item in Me.PopupStructs)
            if ((item.PopupWidget as T) != null)
                return (item.PopupWidget as T);
        return null;
    }
    #endregion

    //---------- Toast Message ---------------

    public static void ShowToast(string content, float duration)
    {
        // A toast request is dropped while a toast is still active. The multiplier is the
        // reciprocal of the duration, so a duration of 2 gives 0.5.
        if (!Me.ToastScreen.gameObject.activeInHierarchy)
        {
            Me.ToastScreen.AnimationTimeMultiplyer = 1.0f / duration;
            Me.ToastScreen.Show(0, content);
        }
    }

    //---------- Free Touch
    public void FreeTouch_Tap(Vector3 screenPos)
    {
        if (CurrentSection.Section != SECTION.Home)
            return;
    }

	public void FreeTouch_BeginMove(Vector3 screenPos)
	{
        if (CurrentSection.Section != SECTION.MissionAction)
            return;
	}

	public void FreeTouch_EndMove (Vector3 screenPos, Vector2 finalValue) 
	{
        if (CurrentSection.Section != SECTION.MissionAction)
            return;

        // Ending a drag hides every lane highlight and spawn preview, then lets MissionManager
        // finish the card move.
        foreach (var item in MissionManager.Me.WayLines)
            item.GetComponent<MeshRenderer>().enabled = false;
        MissionManager.Me.SpawnBombffect.gameObject.SetActive(false);
        MissionManager.Me.SpawnEffectUnit.gameObject.SetActive(false);
        MissionManager.Me.SpawnEffectBuilding.gameObject.SetActive(false);

        MissionManager.EndMovingCard();
    }

	public void FreeTouch_Move (Vector2 smoothAxis, Vector2 exactDelta, Vector3 screenPos)
    {
        if (CurrentSection.Section != SECTION.MissionAction)
            return;

        if (MissionManager.HasMovingCard)
        {
            // Smoothing is turned off while a card is dragged and set to 10 for camera panning in
            // the else branch.
            FreeTouch.Smoothing = 0;

            MissionManager.UnitType utype = MissionManager.Me.wdgMissionAction.MovingCard.MyUnitData.UnitType;

            // The ray is cast from Input.mousePosition, not from the screenPos argument.
            Ray ray = MissionCamera.Me.Cam.ScreenPointToRay(Input.mousePosition);
            MissionManager mm = MissionManager.Me;
            // CanSpawn is cleared every frame, and only the hit branches below set it back to
            // true.
            mm.wdgMissionAction.MovingCard.CanSpawn = false;

            RaycastHit hit;
            // Hits only colliders in GameManager's LayerLevel mask, within 1000 units.
            if (Physics.Raycast(ray, out hit, 1000, GameManager.Me.LayerLevel.value))
            {
                mm.wdgMissionAction.MovingCard.MySprite.spriteName = string.Empty;
                // A bomb can spawn wherever the ray hits. The particle scale is Radius / 50, so a
                // radius of 100 gives scale 2.
                if (utype == MissionManager.UnitType.Bomb)
                {
                    mm.wdgMissionAction.MovingCard.CanSpawn = true;
                    mm.SpawnEffects.transform.position = hit.point;
                    mm.SpawnBombffect.gameObject.SetActive(true);
                    mm.SpawnBombParticle.transform.localScale = new Vector3(1, 1, 1) * MissionManager.Me.wdgMissionAction.MovingCard.MyUnitData.Radius / 50f;
                }
                else if (utype == MissionManager.UnitType.Building)
                {
                    mm.SpawnEffectBuilding.gameObject.SetActive(true);

                    Transform[] poses;
                    List<GameUnit> myUnits;
                    // The host uses the left build slots and its own player's units. The other
                    // side uses the right slots and the opponent's units.
                    if (MissionManager.Host)
                    {
                        poses = mm.BuildPosesLeft;
                        myUnits = MissionManager.PlayerMovingUnits;
                    }
                    else
                    {
                        poses = mm.BuildPosesRight;
                        myUnits = MissionManager.OpponentMovingUnits;
                    }

                    Vector3 posBuilt = hit.point;
                    foreach (var pos in poses)
                    {
                        // Only slots within 50 units of the hit point qualify, since 50 squared is
                        // 2500.
                        if ((hit.point - pos.position).sqrMagnitude < 2500)
                        {
                            bool FoundAnother = false;
                            foreach(GameUnit unit in myUnits)
                            {
                                if(unit.MyDbUnitData.UnitType == MissionManager.UnitType.Building)
                                {
                                    // A slot counts as taken when one of the side's buildings
                                    // stands within 10 units of it.
                                    if ((pos.position - unit.transform.position).sqrMagnitude < 10f * 10f)
                                        FoundAnother = true;
                                }
                            }
                            // A taken slot is skipped in favour of the next one, and the first
                            // free slot in range wins. If no slot qualifies, CanSpawn stays false
                            // and the preview stays at the hit point.
                            if (FoundAnother)
                                continue;

                            mm.wdgMissionAction.MovingCard.CanSpawn = true;
                            posBuilt = pos.position;
                            break;
                        }
                    }
                    mm.SpawnEffects.transform.position = posBuilt;
                }
                else
                {
                    mm.wdgMissionAction.MovingCard.CanSpawn = true;
                    mm.SpawnEffects.transform.position = hit.point;

                    mm.SpawnEffectUnit.gameObject.SetActive(true);
                    // Every lane whose z is within 31.67 of the hit gets highlighted, but only the
                    // last matching index is kept. If no lane matches, lane 0 is used.
                    int wayLineNo = 0;
                    for (int i = 0; i < mm.WayLines.Length; i++)
                    {
                        Transform line = mm.WayLines[i];
                        MeshRenderer rend = line.GetComponent<MeshRenderer>();
                        rend.enabled = false;
                        if (Mathf.Abs(hit.point.z - line.position.z) <= 31.67f)
                        {
                            rend.enabled = true;
                            wayLineNo = i;
                        }
                    }
                    mm.wdgMissionAction.MovingCard.WayLineNo = wayLineNo;
                }

                if (mm.wdgMissionAction.MovingCard.CanSpawn)
                    matSpawnEffect.color = colSpawnOK;
                else
                    matSpawnEffect.color = colSpawnBlock;
            }
            else
            {
                // A missed ray hides all previews, and CanSpawn stays false.
                foreach (var item in mm.WayLines)
                    item.GetComponent<MeshRenderer>().enabled = false;
                mm.SpawnBombffect.gameObject.SetActive(false);
                mm.SpawnEffectUnit.gameObject.SetActive(false);
                mm.SpawnEffectBuilding.gameObject.SetActive(false);
            }
        }
        else
        {
            FreeTouch.Smoothing = 10f;
            // Without a dragged card, horizontal drag pans the mission camera.
            MissionCamera.Me.MoveCam(smoothAxis.x);
        }
    }

    public void FreeTouch_Zoom(float sqrDistance)
    {

    }
    #endregion

    //=========================================
    //Update====================

    void Update()
    {
        //Map
        Rect rtMap = MapBack.uvRect;
        // The map texture scrolls 0.01 UV units per second. Dropping the integer part keeps x
        // below 1, so 1.004 becomes 0.004.
        rtMap.x += Time.deltaTime * 0.01f;
        rtMap.x -= (int)rtMap.x;
        MapBack.uvRect = rtMap;

        //---------- Search
        if (CurrentSection.Section == SECTION.Home)
            MagnifyParent.localPosition = Vector3.Lerp(MagnifyParent.localPosition, MagnifyPosHome, Time.deltaTime * 5f);
        else if (CurrentSection.Section == SECTION.OnlineSearch || CurrentSection.Section == SECTION.Arenas)
            MagnifyParent.localPosition = Vector3.Lerp(MagnifyParent.localPosition, MagnifyPosSearch, Time.deltaTime * 5f);
    }

    #region "Helpers"

    //=============================================================================
    #region "String"
    //=============================================================================

    public static string LangFix(string str)
    {
        // Only the Fa language is rewritten. Every other language returns the string unchanged.
        if (GameDic.CurEnumLang == EnumLangs.Fa)
        {
            //Fix diffrence
            for (int i = 0; i < str.Length; i++)
            {
                // A character with code 1705 is swapped for another form unless it is the last
                // character or is followed by a space.
                if (str[i] == 1705)
                {
                    if (i != str.Length - 1)
                    {
                        if (str[i + 1] != ' ')
                            str = ReplaceAt(str, i, 'ﮐ');
                    }
                }
            }
            // Several variant forms of one letter are collapsed into a single form before shaping.
            str = str.Replace("ی", "ي").Replace("ى", "ي").Replace("ﻯ", "ي").Replace("ﻱ", "ي").Replace("ﯼ", "ي");

            //Fix Arabic Problems
            str = ArabicSupport.ArabicFixer.Fix(str, true, false);
            str = str.Replace("أ", "آ").Replace("ﺃ", "آ");
        }
        else
            return str;
        return str;
    }

    public static string Unmark(string str)
    {
        // Removes punctuation and line breaks, so "a:b,c" becomes "abc".
        return str
            .Replace("\n", string.Empty)
            .Replace(":", string.Empty)
            .Replace(",", string.Empty)
            .Replace(";", string.Empty)
            .Replace("\"", string.Empty)
            .Replace("'", string.Empty)
            .Replace("#", string.Empty);
    }

    public static string ReplaceAt(string input, int index, char newChar)
    {
        char[] chars = input.ToCharArray();
        // An index outside the string throws IndexOutOfRangeException.
        chars[index] = newChar;
        return new string(chars);
    }

    public static string TimeToString(int t, string zeroString = "")
    {
        if (GameDic.CurEnumLang == EnumLangs.Fa)
            return TimeToStringFa(t, zeroString);
        else
            return TimeToStringEn(t, zeroString);
    }

    /// <summary>
    /// Same as TimeToString except that English uses the unit-suffix form of TimeToStringEn2.
    /// </summary>
    public static string TimeToString2(int t, string zeroString = "")
    {
        if (GameDic.CurEnumLang == EnumLangs.Fa)
            return TimeToStringFa(t, zeroString);
        else
            return TimeToStringEn2(t, zeroString);
    }

    public static string TimeToStringFa(int t, string zeroString)
    {
        // Any t of zero or less returns zeroString as given.
        if(t<=0)
            return zeroString;

        string plusStr = "و";
        string secStr = "ثانیه";
        string minStr = "دقیقه";
        string hourStr = "ساعت";
        string dayStr = "روز";

        // Splits seconds into days, hours, minutes and seconds. For example, 90061 gives 1, 1, 1,
        // 1.
        int d = (t / 86400);
        t -= d * 86400;
        int hh = (t / 3600);
        t -= hh * 3600;
        int mm = (t / 60);
        t -= mm * 60;

        int ss = t;
        string str = string.Empty;


        // Only the two largest units are shown, and the second only when it is nonzero. 90061
        // shows days and hours, and 3600 shows hours alone.
        if (d >= 1)
        {
            if (hh > 0)
                str = string.Format("{0} {1} {2} {3} {4}", d, dayStr, plusStr, hh, hourStr);
            else
                str = string.Format("{0} {1}", d, dayStr);
        }
        else if (hh >= 1)
        {
            if (mm > 0)
                str = string.Format("{0} {1} {2} {3} {4}", hh, hourStr, plusStr, mm, minStr);
            else
                str = string.Format("{0} {1}", hh, hourStr);
        }
        else if (mm >= 1)
        {
            if (ss > 0)
                str = string.Format("{0} {1} {2} {3} {4}", mm, minStr, plusStr, ss, secStr);
            else
                str = string.Format("{0} {1}", mm, minStr);
        }
        else if (ss > 0)
            str = string.Format("{0} {1}", ss, secStr);

        // The result goes through LangFix so the text is normalized and shaped.
        return LangFix(str);
    }

    public static string TimeToStringEn(int t, string zeroString = "")
    {
        if (t <= 0)
            return zeroString;

        int d = (t / 86400);
        t -= d * 86400;
        int hh = (t / 3600);
        t -= hh * 3600;
        int mm = (t / 60);
        t -= mm * 60;
        int ss = t;

        string str = string.Empty;

        // A day or more gives "1d 1h" for 90061. Below a day it gives a clock: 3725 becomes
        // "01:02:05", 125 becomes "02:05" and 45 becomes "00:45".
        if (d >= 1)
        {
            if (hh > 0)
                str = string.Format("{0}d {1}h", d, hh);
            else
                str = string.Format("{0}d", d);
        }
        else if (hh >= 1)
            str = string.Format("{0:D2}:{1:D2}:{2:D2}", hh, mm, ss);
        else if (mm >= 1)
            str = string.Format("{0:D2}:{1:D2}", mm, ss);
        else if (ss > 0)
            str = string.Format("00:{0:D2}", ss);

        return str;
    }

    public static string TimeToStringEn2(int t, string zeroString)
    {
        if (t <= 0)
            return zeroString;

        int d = (t / 86400);
        t -= d * 86400;
        int hh = (t / 3600);
        t -= hh * 3600;
        int mm = (t / 60);
        t -= mm * 60;
        int ss = t;

        string str = string.Empty;

        // Unit-suffix form showing the two largest units: 3725 becomes "1h 2m", 125 becomes "2m
        // 5s" and 45 becomes "45s".
        if (d >= 1)
        {
            if (hh > 0)
                str = string.Format("{0}d {1}h", d, hh);
            else
                str = string.Format("{0}d", d);
        }
        else if (hh >= 1)
        {
            if (mm > 0)
                str = string.Format("{0}h {1}m", hh, mm);
            else
                str = string.Format("{0}h", hh);
        }
        else if (mm >= 1)
        {
            if (ss > 0)
                str = string.Format("{0}m {1}s", mm, ss);
            else
                str = string.Format("{0}m", mm);
        }
        else if (ss > 0)
            str = string.Format("{0}s", ss);

        return str;
    }
    #endregion

    //=============================================================================
    #region "Time"
    //=============================================================================

    public static void TimeToMsec(float tt, out int mm, out int ss, out int ms)
    {
        // Works in hundredths, truncated. For 75.5 seconds, t is 7550, giving mm 1, ss 15 and ms
        // 50, so ms holds hundredths.
        int t = (int)(tt * 100);

        mm = t / 6000;
        t -= mm * 6000;
        ss = t / 100;
        t -= ss * 100;
        ms = t;
    }


    public static string TimeToMsecString(float t)
    {
        int mm, ss, ms;
        TimeToMsec(t, out mm, out ss, out ms);

        // 75.5 is formatted as "01:15.50".
        return string.Format("{0:D2}:{1:D2}.{2:D2}", mm, ss, ms);
    }
    #endregion

	//=============================================================================
	#region "Player"
	//=============================================================================

    public static void ShowStandardMessage(STANDARD_MSG msg)
    {
        // The shop shown (Shop or ShopEn by language), which the branches below scroll.
        WidgetShop w = CurrentPopup != null ? CurrentPopup.PopupWidget as WidgetShop : null;

        // Each case shows a toast first. If the shop is open, its bottom scroll jumps to the video
        // offer when the reward timer has run out, or to the currency offer otherwise. If the shop
        // is not open, it is opened with "Video" or the currency name as data.
        switch (msg)
        {
        case STANDARD_MSG.NotEnoughGold:
            ShowToast(GameDic.tr(Dic.not_enough_gold), 1);

            // A value of zero or less means the next gold video time has already passed.
            int timeGold = (GameManager.Client.nxt_vid_gold_time - GameManager.CurrentTimeRough);
            if (w != null && w.gameObject.activeInHierarchy)
            {
                if (timeGold <= 0)
                    w.scrBottom.value = w.VideoScrollPos;
                else
                    w.scrBottom.value = w.GoldScrollPos;
            }
            else
            {
                if (timeGold <= 0)
                    ShowPopupMessage(POPUP.Shop, "Video");
                else
                    ShowPopupMessage(POPUP.Shop, "Gold");
            }
            break;
        case STANDARD_MSG.NotEnoughMoney:
            ShowToast(GameDic.tr(Dic.not_enogh_money), 1);

            int timeMon = (GameManager.Client.nxt_vid_money_time - GameManager.CurrentTimeRough);
            if (w != null && w.gameObject.activeInHierarchy)
            {
                if (timeMon <= 0)
                    w.scrBottom.value = w.VideoScrollPos;
                else
                    w.scrBottom.value = w.MoneyScrollPos;
            }
            else
            {
                if (timeMon <= 0)
                    ShowPopupMessage(POPUP.Shop, "Video");
                else
                    ShowPopupMessage(POPUP.Shop, "Money");
            }
            break;
        }
    }

    public static Color GoldColor(int gold)
    {
        // Amounts up to and including the player's gold count as affordable.
        if (gold <= GameManager.Client.gold)
            return GameColors.Me.EnoughGold;
        else
            return GameColors.Me.NotEnoughGold;
    }

    public static Color MoneyColor(int money)
    {
        // Compares against money but reuses the gold colours.
        if (money <= GameManager.Client.money)
            return GameColors.Me.EnoughGold;
        else
            return GameColors.Me.NotEnoughGold;
    }
    #endregion

    public static void ShowGainScore(int score, Vector3 worldPos)
    {
        // Each call creates a new clone beside the template, resets its scale to 1, and shows the
        // score divided by 100 and rounded, so 1260 shows 13.
        GUIShowScore gainUI = Instantiate(Me.SampleGainUI, Me.SampleGainUI.transform.parent);
        gainUI.transform.localScale = new Vector3(1, 1, 1);
        gainUI.Initialize(Mathf.RoundToInt(score * 0.01f), worldPos);
    }
    #endregion
}

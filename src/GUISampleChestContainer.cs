/*
 * Shows one chest slot and animates it. Initialize stores the slot index and chest. UpdateGUIInfo
 * then turns on exactly one of StartUnlock, OpenSooner or OpenNow for a filled slot; it must be
 * called again to refresh the display. Update animates the gears, plus either the arrows or the
 * back glow depending on which state object is active. A ChestID of -1 marks an empty slot, which
 * shows none of these objects and is not animated.
 */
using UnityEngine;

public class GUISampleChestContainer : MonoBehaviour
{
    public UISprite[] iconMainChests;
    public UILabel lblRemainingTime;
    public UILabel lblGoldAmount;
    public GameObject StartUnlock;
    public GameObject OpenSooner;
    public GameObject OpenNow;

    public GameObject objFlashes;
    public GameObject NewChestEffect;
    public Transform Gear1;
    public Transform Gear2;
    public AnimationCurve curvGears;

    public float Timer;
    public Transform LeftArrow;
    public Transform RightArrow;
    public AnimationCurve curvArrow;

    public UIWidget BackChest;
    public AnimationCurve curvBackChest;

    private GameClient.ClientChest ClientChest;
    int IndexNo;

    public void Initialize(int idxNo, GameClient.ClientChest clientChest)
    {        
        IndexNo = idxNo;
        ClientChest = clientChest;
    }

    public void UpdateGUIInfo()
    {                
        // All state objects are hidden first, so only the branch taken below turns one on.
        OpenNow.SetActive(false);
        OpenSooner.SetActive(false);
        StartUnlock.SetActive(false);
        objFlashes.SetActive(false);

        if (ClientChest.ChestID != -1)
        {
            CommonDB.ChestData cdata = CommonDB.Chests[ClientChest.ChestID];
            foreach (UISprite iconMainChest in iconMainChests)
            {
                iconMainChest.spriteName = string.Format("icon Chest Close ({0})", cdata.SprNo);
            }

            // A FinishTime of 0 means unlocking hasn't started. The flashes appear only if no
            // other chest's FinishTime is still in the future, that is, no other chest is
            // unlocking.
            if (ClientChest.FinishTime == 0)
            {
                StartUnlock.SetActive(true);

                bool isSomeOneOpening = false;
                foreach (GameClient.ClientChest otherChest in GameManager.Client.chestlist_data)
                {
                    if (otherChest != ClientChest && GameManager.CurrentTimeRough < otherChest.FinishTime)
                    {
                        isSomeOneOpening = true;
                    }
                }
                if (!isSomeOneOpening)
                {
                    objFlashes.SetActive(true);
                }
            }
            else
            {
                // A FinishTime of 1000 with current time 940 leaves 60 seconds, which is shown
                // along with its gold cost. At 1000 or later, the chest can be opened now.
                int remainTime = ClientChest.FinishTime - GameManager.CurrentTimeRough;
                if (remainTime > 0)
                {
                    OpenSooner.SetActive(true);
                    lblRemainingTime.text = GUIManager.TimeToString(remainTime);
                    lblGoldAmount.text = CommonDB.TimeToGold(remainTime).ToString();
                }
                else
                {
                    OpenNow.SetActive(true);
                }
            }            
        }
    }

    public void OpenChest_Clicked()
    {
        if (ClientChest.ChestID != -1)
        {
            // The popup receives the slot index as text; clicks on an empty slot are ignored.
            GUIManager.ShowPopupMessage(POPUP.OpenChest, IndexNo.ToString());
        }
    }

    private void Update()
    {
        if (ClientChest == null || ClientChest.ChestID == -1)
        {
            return;
        }

        // Timer wraps every 6 seconds. iTime picks one of six 60-degree steps, and curvGears
        // shapes the turn within that step; Timer 2.5 gives (curvGears(0.5) + 2) * 60 degrees,
        // with Gear2 turning the opposite way.
        Timer += Time.deltaTime;
        if (Timer > 6f)
        {
            Timer = 0f;
        }

        int iTime = Mathf.FloorToInt(Timer);
        float dTime = Timer - iTime;

        Gear1.localEulerAngles = new Vector3(0f, 0f, (curvGears.Evaluate(dTime) + iTime) * 60f);
        Gear2.localEulerAngles = new Vector3(0f, 0f, -1f * (curvGears.Evaluate(dTime) + iTime) * 60f);

        
        // The arrows bounce outward from ±100 by 10 times curvArrow. In the OpenNow state,
        // BackChest's alpha instead follows curvBackChest over time.
        if (StartUnlock.activeInHierarchy)
        {
            LeftArrow.localPosition = new Vector3(-100f - (10.0f * curvArrow.Evaluate(Time.time * 5.0f)), 0f, 0f);
            RightArrow.localPosition = new Vector3(100f + (10.0f * curvArrow.Evaluate(Time.time * 5.0f)), 0f, 0f);                        
        }
        else if (OpenNow.activeInHierarchy)
        {
            BackChest.alpha = curvBackChest.Evaluate(Time.time);
        }
    }
}

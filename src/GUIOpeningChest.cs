/*
 * Runs the chest-opening sequence. StartOpening asks PacketManager.ChestOpen for the money, gold
 * and card rewards, then the OpenChest coroutine animates the chest and reveals each card frame by
 * frame. The five card views are cloned from SampleChestCard on first use and reused afterwards.
 * BackButton stays disabled until the coroutine finishes, and clicking it just hides the panel.
 */
using UnityEngine;
using System.Collections;

public class GUIOpeningChest : MonoBehaviour
{    
	public GUIOpenChestCard SampleChestCard;
    GUIOpenChestCard[] Cards;
    public UILabel lblName;
    public UILabel lblOpenMoney;
    public UILabel lblOpenGold;
    public UIWidget OpenCardContainer;
    public UISprite OpenCardBack;
    public UISprite IconChest;
    public GameObject effOpenChest;
    public AnimationCurve curvChest;
    public UIButton BackButton;
    public AudioClip clipDrum;
    public AudioClip clipOpenChest;
    public AudioClip clipOpenCard;

    UIWidget CenterContainer;
    int DesMoney;
    int DesGold;
    int[] CardIDs;
    int[] CardCnts;
    CommonDB.ChestData Chest;
    AudioSource audDrum;
    AudioSource audOpenChest;
    AudioSource audCard;

    void Awake()
    {
        // Three separate sources let the drum, chest and card sounds overlap; none of them loops
        // or plays on creation.
        audDrum = gameObject.AddComponent<AudioSource>();        
        audOpenChest = gameObject.AddComponent<AudioSource>();        
        audCard = gameObject.AddComponent<AudioSource>();        

        audDrum.loop = false;
        audOpenChest.loop = false;
        audCard.loop = false;

        audDrum.playOnAwake = false;        
        audOpenChest.playOnAwake = false;        
        audCard.playOnAwake = false;                
    }

    public void StartOpening(int chestUID, int clientChestSlot = -1, bool buyChest = false)
    {
        // Cloning happens once; the sample itself stays hidden and serves only as the template.
        if (Cards == null)
        {
            Cards = new GUIOpenChestCard[5];
            SampleChestCard.gameObject.SetActive(false);
            for (int i = 0; i < Cards.Length; i++)
            {
                Cards[i] = Instantiate(SampleChestCard.gameObject, SampleChestCard.transform.parent).GetComponent<GUIOpenChestCard>();
                Cards[i].transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }        
        BackButton.enabled = false;
        gameObject.SetActive(true);
        // The out parameters fill DesMoney, DesGold, CardIDs and CardCnts, which OpenChest reads
        // later. CardIDs and CardCnts are read in parallel by index.
        PacketManager.ChestOpen(chestUID, buyChest, out DesMoney, out DesGold, out CardIDs, out CardCnts, clientChestSlot);
        Chest = CommonDB.Chests[chestUID];

        lblOpenGold.gameObject.SetActive(false);
        lblOpenMoney.gameObject.SetActive(false);
        OpenCardContainer.gameObject.SetActive(false);
        OpenCardBack.gameObject.SetActive(false);

        // Stopping the sources cuts off any sound left over from a previous opening before the new
        // run starts.
        audDrum.Stop();
        audOpenChest.Stop();
        audCard.Stop();

        StartCoroutine(OpenChest());
    }

    IEnumerator OpenChest()
    {
        OpenCardContainer.gameObject.SetActive(true);
        IconChest.spriteName = string.Format("icon Chest Close ({0})", Chest.SprNo);
        effOpenChest.SetActive(false);
        lblName.text = Chest.Name;
        lblName.transform.localScale = Vector3.zero;

        foreach (GUIOpenChestCard opencard in Cards)
        {
            opencard.Percent = 0f;
            opencard.gameObject.SetActive(false);
        }

        // Cards are spaced 225 units apart and centered on x = 0; with 3 cards, startX is -225,
        // giving positions -225, 0 and 225.
        float startX = (-1f * 225f / 2.0f) * (CardIDs.Length - 1f);
        for (int i = 0; i < CardIDs.Length; i++)
        {
            int unitId = CardIDs[i];
            Cards[i].transform.localPosition = new Vector3(startX + i * 225f, 23f, 0f);
            Cards[i].lblName.text = CommonDB.AllUnits[unitId].Name;
            Cards[i].lblCount.text = string.Format("x{0:N0}", CardCnts[i]);
            Cards[i].iconMain.spriteName = string.Format("Card ({0})", CommonDB.AllUnits[unitId].SprNo);
            Cards[i].iconBack.spriteName = "Card Template " + CommonDB.AllUnits[unitId].UnitType.ToString();
            Cards[i].gameObject.SetActive(true);
        }

        OpenCardContainer.transform.localScale = Vector3.zero;
        IconChest.transform.localScale = Vector3.zero;
        IconChest.alpha = 1f;

        audDrum.clip = clipDrum;
        audDrum.Play();

        // Each step moves the height 5% toward 600 and truncates the result; from 1 it goes to 30,
        // then to 58.
        OpenCardBack.height = 1;
        OpenCardBack.gameObject.SetActive(true);
        for (int i = 0; i < 30; i++)
        {
            OpenCardBack.height = (int)Mathf.Lerp(OpenCardBack.height, 600f, 0.05f);            
            yield return null;
        }        

        for (int i = 0; i < 30; i++)
        {            
            IconChest.transform.localScale = Vector3.Lerp(IconChest.transform.localScale, Vector3.one * 1.5f, 0.05f);
            lblName.transform.localScale = Vector3.Lerp(lblName.transform.localScale, Vector3.one, 0.2f);
            yield return null;
        }

        // This loop runs 31 frames and samples curvChest only from 0 to 1/3. It tilts the chest by
        // 5 times the curve value in degrees while the chest grows 0.01 per frame.
        for (int i = 0; i <= 30; i++)
        {
            IconChest.transform.localEulerAngles = new Vector3(0f, 0f, 5f * curvChest.Evaluate(i / 90f));
            IconChest.transform.localScale += Vector3.one * 0.01f;
            yield return null;
        }

        audOpenChest.clip = clipOpenChest;
        audOpenChest.Play();

        IconChest.spriteName = string.Format("icon Chest Open ({0})", Chest.SprNo);
        effOpenChest.gameObject.SetActive(true);
        // Over 15 frames the chest shrinks by 0.75 in scale and fades from alpha 1 to about 0.07,
        // while the name shrinks away.
        for (int i = 0; i < 15; i++)
        {
            IconChest.transform.localScale -= Vector3.one * 0.05f;
            IconChest.alpha = 1f - (i / 15f);
            lblName.transform.localScale = Vector3.Lerp(lblName.transform.localScale, Vector3.zero, 0.3f);            
            yield return null;
        }
        
        for (int i = 0; i < 30; i++)
        {
            OpenCardContainer.transform.localScale = Vector3.Lerp(OpenCardContainer.transform.localScale, Vector3.one * 1.5f, 0.05f);
            yield return null;
        }

        lblOpenMoney.gameObject.SetActive(true);
        lblOpenGold.gameObject.SetActive(true);
        lblOpenMoney.text = string.Format("+{0:N0}", DesMoney);
        lblOpenGold.text = string.Format("+{0:N0}", DesGold);
                
        // Cards reveal one after another, each over 11 frames with Percent rising from 0 to 1 in
        // steps of 0.1. The card sound restarts for each card.
        for (int cardIndex = 0; cardIndex < CardIDs.Length; cardIndex++)
        {
            audCard.clip = clipOpenCard;
            audCard.Play();

            for (int i = 0; i <= 10; i++)
            {                
                Cards[cardIndex].Percent = i * 0.1f;
                yield return null;
            }
        }
        // Only at this point can the player close the panel.
        BackButton.enabled = true;

        yield return null;
    }

    public void BackButton_Clicked()
    {        
        gameObject.SetActive(false);
    }
}

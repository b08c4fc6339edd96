/*
 * Grid of one card per unit in CommonDB.AllUnits, used to pick a card to request as guild aid. The
 * cards are cloned once in Start; SetData re-initializes them and clears any earlier choice. The
 * static SelectCard stores the chosen uid in the open popup and moves the indicator onto it, and
 * OK sends that uid as a card aid request.
 */
using UnityEngine;

public class WidgetRequestCard : MenuWidget
{

    public UIScrollView scrollView;
    public CardMain SampleCard;
    public Vector2 ItemPos;
    public Vector2 ItemDist;
    public Transform Indicator;

    UIWidget CenterContainer;
    CardMain[] Cards;
    /// <summary>
    /// -1 means no card is chosen; SetData resets it to -1 each time the popup opens.
    /// </summary>
    int RequestCardUID = -1;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();

        Cards = new CardMain[CommonDB.AllUnits.Length];
        for (int i = 0; i < Cards.Length; i++)
        {
            var cardObject = Instantiate(SampleCard.gameObject, scrollView.transform);
            cardObject.transform.localScale = new Vector3(1, 1, 1);
            // Four cards per row: card i sits in column i % 4 and row i / 4, so i = 6 lands at
            // (ItemPos.x + 2*ItemDist.x, ItemPos.y + ItemDist.y).
            cardObject.transform.localPosition = new Vector3(ItemPos.x + i % 4 * ItemDist.x, ItemPos.y + i / 4 * ItemDist.y, 0);
            // Dragging a card scrolls the list instead of being taken by the card.
            cardObject.GetComponent<UIDragScrollView>().scrollView = scrollView;
            Cards[i] = cardObject.GetComponent<CardMain>();
            Cards[i].Initialize(i, CardMain.Type.Request);
            cardObject.SetActive(true);
        }
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        Indicator.gameObject.SetActive(false);
        RequestCardUID = -1;
        for (int i = 0; i < Cards.Length; i++)
        {
            Cards[i].Initialize(i, CardMain.Type.Request);
        }
    }

    public static void SelectCard(int uid, Vector3 pos)
    {
        // Static entry point: it reaches the popup instance through GUIManager rather than through
        // this.
        var Me = GUIManager.Popup<WidgetRequestCard>();
        Me.RequestCardUID = uid;
        Me.Indicator.localPosition = pos;
        Me.Indicator.gameObject.SetActive(true);

    }

    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }

    public void btnOk_Clicked()
    {
        // RequestCardUID is sent as it is, which is -1 if no card was picked since SetData.
        GUIManager.Section<WidgetGuilds>().SendAidRequest(AidKind.Card, RequestCardUID);
        GUIManager.GoBacK();
    }
}

/*
 * Shows the online leaderboard. Start clones MaxTopPlayerCnt rows from a sample, with their
 * waiting indicators on, and resets the scroll bar shortly after. SetData shows the player's name
 * and requests page 0 from the server. Its callback stores the player's rank and packs each listed
 * player into a string, then UpdateLeaderBoard unpacks those strings into the rows in order. Rows
 * beyond the received players keep their placeholder content.
 */
#region Using

using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

#endregion

/// <summary>
///     WidgetLeaderBoard controller
/// </summary>
public class WidgetLeaderBoard : MenuWidget
{
    #region Variables

    #region Tab Properties

    public GUILeaderBoardItemContainer SampleLeaderBoardItem;

    public UILabel lblMyName;
    public UILabel lblMyScore;
    public UILabel lblMyRank;
    
    public UISprite iconAvatar;

    public UIScrollBar scrlLeaderBoard;

    public int ItemDistant;

    /// <summary>
    /// MyRank is long because the deserialized JSON number arrives as a long.
    /// </summary>
    private int MyScore = 0;
    private long MyRank = 0;

    private int MyOnlineScore = 0;
    private int MyOnlineRank = 0;

    private GUILeaderBoardItemContainer[] TopPlayers;
    private List<string> TopPlayersOnline;


    /// <summary>
    /// Sets how many rows Start builds.
    /// </summary>
    private int MaxTopPlayerCnt = 100;

    #endregion

    #region Containers

    private UIWidget CenterContainer;

    #endregion

    #region Sorting Variables

    private int[] Levels;
    private int[] Awards;

    #endregion

    #endregion
    
    #region MAIN

    /// <summary>
    /// Message sent by Unity on game started
    /// </summary>
    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();

        // The sample is briefly active so its clones start active, then it is hidden once cloning
        // ends.
        SampleLeaderBoardItem.gameObject.SetActive(true);

        TopPlayers = new GUILeaderBoardItemContainer[MaxTopPlayerCnt];
        for (int i = 0; i < MaxTopPlayerCnt; i++)
        {
            GUILeaderBoardItemContainer item = Instantiate(SampleLeaderBoardItem.gameObject, SampleLeaderBoardItem.transform.position, SampleLeaderBoardItem.transform.rotation).GetComponent<GUILeaderBoardItemContainer>();
            item.transform.SetParent(SampleLeaderBoardItem.transform.parent);
            item.transform.localScale = SampleLeaderBoardItem.transform.localScale;
            // Rows step down by ItemDistant, so row 3 sits 2 × ItemDistant below the sample.
            item.transform.localPosition = SampleLeaderBoardItem.transform.localPosition + new Vector3(0, -i * ItemDistant, 0);
            item.Initialize(i + 1, "", "", 0, 0, -1, false);

            TopPlayers[i] = item;
            foreach (GUIWaiting waiting in TopPlayers[i].Waitings)
                waiting.gameObject.SetActive(true);
        }

        SampleLeaderBoardItem.gameObject.SetActive(false);

        lblMyScore.text = "-";
        lblMyRank.text = "-";

        // The scroll-bar reset is delayed a tenth of a second, so it runs after the rows exist.
        Invoke("GotoPositionLeaderBoard", .1f);
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        lblMyName.text = GUIManager.LangFix(GameManager.Client.name);

        PacketManager.LeaderBoard(0, body =>
        {
            var result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(body);
            // The first element carries only the player's rank, and the elements after it are
            // players. Json.NET stores whole numbers in object values as long, which makes the
            // cast valid.
            this.MyRank = (long) result[0]["myRank"];

            this.TopPlayersOnline = new List<string>();
            for (var i = 1; i < result.Count; i++)
            {
                var item = result[i];
                // Each player is packed as "name,trophy,xp,avatar_no"; UpdateLeaderBoard takes the
                // three numbers from the end, so a name may hold commas.
                this.TopPlayersOnline.Add($"{item["name"]},{item["trophy"]},{item["xp"]},{item["avatar_no"]}");
            }
            
            ZenrilorDebug.Log(body);
            this.UpdateLeaderBoard();

        });
        
    }

    public void UpdateLeaderBoard()
    {
        long rank = -1;
        int score = 0;
        List<string> topPlayers = new List<string>();

        topPlayers.Clear();
        rank = MyRank;
        score = GameManager.Client.trophy;
        topPlayers = TopPlayersOnline;

        // Returns early until the server reply has filled TopPlayersOnline.
        if (topPlayers == null)
            return;

        lblMyScore.text = string.Format(GameDic.tr(Dic.my_trophy), score);
        // A rank of zero or less leaves the label at the "-" that Start set.
        if (rank > 0)
            lblMyRank.text = string.Format(GameDic.tr(Dic.my_rank), rank);

        int i = 0;
        foreach (string clientStr in topPlayers)
        {
            var fields = clientStr.Split(',');
            int n = fields.Length;
            // Parsing "Ann,B,1200,35,7" gives the name "Ann,B" and the numbers 1200, 35 and 7.
            TopPlayers[i].Initialize(-1, "", string.Join(",", fields, 0, n - 3), int.Parse(fields[n - 3]), int.Parse(fields[n - 2]), int.Parse(fields[n - 1]), true);
            i++;
        }
    }

    #endregion
    
    public void GotoPositionLeaderBoard()
    {
        scrlLeaderBoard.value = 0;
    }

    #region MainUpdate

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
    }

    #endregion
}

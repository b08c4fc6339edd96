/*
 * Drives a Unity guild menu that switches among three panels: searching for guilds, creating one,
 * and the inside view of the player's own guild. Start builds fixed pools of list items once, and
 * every refresh method later reuses those items by index and hides the ones it does not need. When
 * the player is inside a guild, a Socket.IO component connects and its event handlers are
 * registered once. On "connected", the full guild record is loaded and fills the header, chat, aid
 * and member lists, and online status is traded through reqOnlineStat and resOnlineStat events.
 * Update slides the edge containers in and out according to ShowPercent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SetData, and the panel methods it reaches, use socketIO and the item pools, so they rely on
/// Start having run first.
/// </summary>
public class WidgetGuilds : MenuWidget
{
    #region Components

    public UIInput txtSearch;

    public UILabel lblNoGuildFounded;

    public UIInput txtGuilName;

    public UIInput txtGuildDesc;

    public GameObject objCreateGuild;

    public GameObject objSearchGuild;

    public GameObject objInsideGuild;

    public UILabel lblMessage;

    public UIInput txtMessage;

    public UISprite lblMyGuildFlag;

    public UILabel lblMyGuilName;

    public UILabel lblMyGuildDescription;

    public UILabel lblMyGuildMemberCount;

    public UILabel lblMyGuildScore;

    
    public UIButton btnExitGuild;

    #endregion

    #region Private Fields

    public GUIChatItem SampleChatItem;
    GUIChatItem[] ChatItemList;

    public GUIAidItem SampleAidItem;
    GUIAidItem[] AidItemList;

    public GUILeaderBoardItemContainer SampleMemberItem;
    GUILeaderBoardItemContainer[] MembersList;

    public GUIGuildItemContainer SampleGuildItem;
    GUIGuildItemContainer[] GuildList;

    public GameObject ScrollViewChat;
    public GameObject ScrollViewAid;
    public GameObject ScrollViewMembers;

    public SpringPanel springChat;
    public SpringPanel springAid;
    public SpringPanel springMembers;

    public GUIWaiting waitChat;
    public GUIWaiting waitGuild;
    public GUIWaiting waitMembers;

    public int ItemDistant;

    public int ItemDistantAid;
    public int ItemDistantMember;
    public int ItemDistantGuild;

    /// <summary>
    /// The four edge containers are moved by Update, and MainContainer is faded, as the widget
    /// shows and hides.
    /// </summary>
    UIWidget LeftContainer;
    UIWidget RightContainer;
    UIWidget MainContainer;
    UIWidget TopContainer;
    UIWidget BottomContainer;

    /// <summary>
    /// Each edge container's anchor offset as authored in the scene, captured in Start; Update
    /// scales these by ShowPercent.
    /// </summary>
    int InitValueLeft;
    int InitValueRight;
    int InitValueTop;
    int InitValueBottom;

    public UIButton btnChat;
    public UIButton btnAid;

    SocketIOComponent socketIO;
    /// <summary>
    /// Set once the socket handlers are registered, so that entering the guild view again does not
    /// add a second copy of each handler.
    /// </summary>
    bool EventsLoaded;

    #endregion

    private void Start()
    {
        LeftContainer = transform.Find("Left Container").GetComponent<UIWidget>();
        RightContainer = transform.Find("Right Container").GetComponent<UIWidget>();
        TopContainer = transform.Find("Top Container").GetComponent<UIWidget>();
        BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();
        MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();

        // The inner anchor of each edge container gives how far it reaches from the screen edge;
        // Update uses that distance to slide it fully off-screen.
        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueTop = TopContainer.bottomAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;

        socketIO = GetComponent<SocketIOComponent>();

        EventsLoaded = false;

        // The sample is deactivated before cloning, so every clone also starts inactive until a
        // refresh method switches it on. Each pool is created once and its size caps how many
        // entries its list can show: 100 chats, 50 aids, 50 members and 20 guilds.
        SampleChatItem.gameObject.SetActive(false);
        ChatItemList = new GUIChatItem[100];
        for (int i = 0; i < ChatItemList.Length; i++)
        {
            GUIChatItem item = Instantiate(SampleChatItem.gameObject, SampleChatItem.transform.parent).GetComponent<GUIChatItem>();
            item.transform.localScale = new Vector3(1f, 1f, 1f);
            // Clones stack upward from the sample's position in steps of ItemDistant. For example,
            // with ItemDistant = -60, item 3 sits 180 units below the sample.
            item.transform.localPosition = SampleChatItem.transform.localPosition + Vector3.up * ItemDistant * i;
            ChatItemList[i] = item;
        }        

        SampleAidItem.gameObject.SetActive(false);
        AidItemList = new GUIAidItem[50];
        for (int i = 0; i < AidItemList.Length; i++)
        {
            GUIAidItem item = Instantiate(SampleAidItem.gameObject, SampleAidItem.transform.parent).GetComponent<GUIAidItem>();
            item.transform.localScale = new Vector3(1f, 1f, 1f);
            item.transform.localPosition = SampleAidItem.transform.localPosition + Vector3.up * ItemDistantAid * i;
            AidItemList[i] = item;
        }

        SampleMemberItem.gameObject.SetActive(false);
        MembersList = new GUILeaderBoardItemContainer[50];
        for (int i = 0; i < MembersList.Length; i++)
        {
            GUILeaderBoardItemContainer item = Instantiate(SampleMemberItem.gameObject, SampleMemberItem.transform.parent).GetComponent<GUILeaderBoardItemContainer>();
            item.transform.localScale = new Vector3(1f, 1f, 1f);
            item.transform.localPosition = SampleMemberItem.transform.localPosition + Vector3.up * ItemDistantMember * i;
            MembersList[i] = item;
        }

        SampleGuildItem.gameObject.SetActive(false);
        GuildList = new GUIGuildItemContainer[20];
        for (int i = 0; i < GuildList.Length; i++)
        {
            GUIGuildItemContainer item = Instantiate(SampleGuildItem.gameObject, SampleGuildItem.transform.parent).GetComponent<GUIGuildItemContainer>();
            item.transform.localScale = new Vector3(1f, 1f, 1f);
            item.transform.localPosition = SampleGuildItem.transform.localPosition + Vector3.up * ItemDistantGuild * i;
            GuildList[i] = item;
        }
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // A guildId of "none" means the player belongs to no guild, so the search panel opens; any
        // other value opens the inside view.
        if (GameManager.Client.guildId == "none")
        {
            GotoRandGuilds();
        }
        else
        {            
            GotoInsideGuild();
        }
    }

    #region Event Manage        
    void Events()
    {
        // GotoInsideGuild calls this each time it runs, so without the guard every visit would
        // stack another handler on each event.
        if (EventsLoaded)
            return;
        EventsLoaded = true;

        socketIO.On("chatChanged", e =>
        {
            // The quotes around the messages key are stripped from the raw event text before
            // parsing, and the parsed dictionary is then read with that bare key.
            string rcvJson = e.data.ToString().Replace("\"messages\"", "messages");
            ZenrilorDebug.Log(rcvJson, DebugMODE.ExtendedDebug);

            Dictionary<string, object> rcvMessage = JsonConvert.DeserializeObject<Dictionary<string, object>>(rcvJson);

            RefreshChats(rcvMessage["messages"] as JArray);
        });

        socketIO.On("aidsChanged", e =>
        {
            string rcvJson = e.data.ToString().Replace("\"aids\"", "aids");
            ZenrilorDebug.Log(rcvJson, DebugMODE.ExtendedDebug);

            Dictionary<string, object> rcvMessage = JsonConvert.DeserializeObject<Dictionary<string, object>>(rcvJson);

            RefreshAids(rcvMessage["aids"] as JArray);
        });
        // Another client is asking who is online. The reply carries this player's id with online
        // "1" and is addressed back through the request's reciever value.
        socketIO.On("reqOnlineStat", e =>
        {
            Dictionary<string, string> dataJson = new Dictionary<string, string>();
            dataJson["_id"] = GameClient.MainId;
            dataJson["online"] = "1";
            dataJson["reciever"] = e.data["reciever"].ToString().Replace("\"", string.Empty);

            socketIO.Emit("resOnlineStat", new JSONObject(dataJson));
        });
        // The sender's online flag colours the matching member row. All 50 pooled rows are
        // scanned, hidden ones included, and a row only changes when its Id equals the sender's
        // id.
        socketIO.On("resOnlineStat", e =>
        {
            string _id = e.data["_id"].ToString().Replace("\"", string.Empty);
            int online = int.Parse(e.data["online"].ToString().Replace("\"", string.Empty));

            foreach (GUILeaderBoardItemContainer item in MembersList)
            {
                if (item.Id == _id)
                {
                        if (online == 1)
                        {
                            item.iconOnline.color = GameColors.Me.Online;
                        }
                        else
                        {
                            item.iconOnline.color = GameColors.Me.OffLine;
                        }
                }
            }
        });

        socketIO.On("connected", e =>
        {
            Debug.Log("Socket Opened!");

            // The chat and aid buttons stay disabled from GotoInsideGuild until this load returns.
            // The callback then announces this player as online to the guild and fills every panel
            // from the same response.
            PacketManager.GuildLoad(GameManager.Client.guildId, respondJson =>
            {

                waitChat.gameObject.SetActive(false);

                btnChat.isEnabled = true;
                btnAid.isEnabled = true;
                btnExitGuild.isEnabled = true;
                ShowChatList();

                Dictionary<string, string> statData = new Dictionary<string, string>();
                statData["_id"] = GameClient.MainId;
                statData["online"] = "1";
                statData["reciever"] = GameManager.Client.guildId;
                socketIO.Emit("resOnlineStat", new JSONObject(statData));

                RefreshMyGuild(respondJson);
                RefreshChats(respondJson["messages"] as JArray);
                RefreshAids(respondJson["aids"] as JArray);
                RefreshMembers(respondJson["members"] as JArray);

            });
            
            // joinGuild is emitted right after the load request starts, without waiting for its
            // callback.
            Dictionary<string, string> joinData = new Dictionary<string, string>();
            joinData["guild"] = GameManager.Client.guildId;
            socketIO.Emit("joinGuild", new JSONObject(joinData));
        });
    }
    #endregion

    #region Data Manage
    /// <summary>
    /// Takes the name, description and flag keys from the guild record. The flag value is used
    /// directly as a sprite name.
    /// </summary>
    private void RefreshMyGuild(Dictionary<string, object> guildJson)
    {
        lblMyGuilName.text = GUIManager.LangFix(guildJson["name"].ToString());
        lblMyGuildDescription.text = GUIManager.LangFix(guildJson["description"].ToString());
        lblMyGuildFlag.spriteName = guildJson["flag"].ToString();
    }

    /// <summary>
    /// Each message is a colon-separated string of sender id, name and text. For example,
    /// "id1:Name:hello" becomes _id "id1", name "Name" and chat "hello". An entry with fewer than
    /// three fields gets empty strings and is hidden below.
    /// </summary>
    private void RefreshChats(JArray messages)
    {
        for (int i = 0; i < messages.Count; i++)
        {
            GUIChatItem item = ChatItemList[i];
            string[] message = messages[i].ToString().Split(':');

            string _id = message.Length < 3 ? string.Empty : message[0];
            string name = message.Length < 3 ? string.Empty : message[1];
            string chat = message.Length < 3 ? string.Empty : message[2];
            // Both the own-message and other-message layouts get the same text. Only the one
            // chosen below is made visible, depending on whether the sender id matches
            // GameClient.MainId.
            item.lblNameOth.text = item.lblNameMe.text = GUIManager.LangFix(name);
            item.lblMessageOth.text = item.lblMessageMe.text = GUIManager.LangFix(chat);

            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(chat))
            {
                item.gameObject.SetActive(false);
                continue;
            }
            else
            {
                item.gameObject.SetActive(true);

                if (_id == GameClient.MainId)
                {
                    item.objMe.SetActive(true);
                    item.objOth.SetActive(false);
                }
                else
                {
                    item.objMe.SetActive(false);
                    item.objOth.SetActive(true);
                }
            }
        }

        // Pool items past the end of the new list are hidden, so shorter lists leave no stale
        // rows.
        for (int i = messages.Count; i < ChatItemList.Length; i++)
            ChatItemList[i].gameObject.SetActive(false);

        // Setting the spring target to the origin and enabling the spring scrolls the chat panel
        // back to its starting position after each refresh.
        springChat.target = new Vector3(0f, 0f, 0f);
        springChat.enabled = true;
    }

    /// <summary>
    /// Each aid is six colon-separated fields: sender id, sender name, kind, unit index, receive
    /// time and received cards. SendAidRequest writes the last two as 0. An entry with fewer than
    /// six fields, or an empty sender id, is hidden.
    /// </summary>
    private void RefreshAids(JArray aids)
    {
        for (int i = 0; i < aids.Count; i++)
        {
            GUIAidItem item = AidItemList[i];
            string[] aid = aids[i].ToString().Split(':');

            string senderid = aid.Length < 6 ? string.Empty : aid[0];
            string SenderName = aid.Length < 6 ? string.Empty : aid[1];
            string kind = aid.Length < 6 ? string.Empty : aid[2];
            string UnitIdx = aid.Length < 6 ? string.Empty : aid[3];
            string receiveTime = aid.Length < 6 ? string.Empty : aid[4];
            string ReceivedCards = aid.Length < 6 ? string.Empty : aid[5];

            if (string.IsNullOrEmpty(senderid))
            {
                item.gameObject.SetActive(false);
                continue;
            }
            else
            {
                item.gameObject.SetActive(true);

                // The unit index is clamped to the entries of AllUnits, so an index out of range
                // shows the first or last card.
                CommonDB.UnitData unit = CommonDB.AllUnits[Mathf.Clamp(int.Parse(UnitIdx), 0, CommonDB.AllUnits.Length - 1)];

                item.lblSenderName.text = GUIManager.LangFix(SenderName);
                item.lblRecievedCards.text = ReceivedCards;
                item.lblCardName.text = unit.Name;
                item.iconMain.spriteName = string.Format("Card ({0})", unit.SprNo);
                item.iconBack.spriteName = "Card Template " + unit.UnitType.ToString();

                // On the player's own request the receive button is shown; on anyone else's
                // request the send button is shown instead.
                if (senderid == GameClient.MainId)
                {
                    item.btnSend.gameObject.SetActive(false);
                    item.btnRecieve.gameObject.SetActive(true);
                }
                else
                {
                    item.btnSend.gameObject.SetActive(true);
                    item.btnRecieve.gameObject.SetActive(false);
                }
            }
        }

        for (int i = aids.Count; i < AidItemList.Length; i++)
            AidItemList[i].gameObject.SetActive(false);

        springAid.target = new Vector3(0f, 0f, 0f);
        springAid.enabled = true;
    }

    private void RefreshMembers(JArray membersIds)
    {
        // Each member's details arrive as a JSON object of strings. The trophy, xp and avatar_no
        // values must parse as integers, and row i is initialized with rank i + 1.
        PacketManager.ClientMultiLoad(membersIds, "name trophy xp avatar_no","trophy",-1, membersDetail =>
        {
            int guildScore = 0;
            for (int i = 0; i < membersDetail.Count; i++)
            {
                var memberJson = JsonConvert.DeserializeObject<Dictionary<string, string>>(membersDetail[i].ToString());
                MembersList[i].Initialize(i + 1, memberJson["_id"], memberJson["name"], int.Parse(memberJson["trophy"]), int.Parse(memberJson["xp"]), int.Parse(memberJson["avatar_no"]), true);
                // The guild score is the sum of all members' trophies. For example, members with
                // 1200, 800 and 500 give 2500, shown as "2,500" and written back to the guild
                // record below.
                guildScore += int.Parse(memberJson["trophy"]);
            }
            for (int i = membersDetail.Count; i < MembersList.Length; i++)
            {
                MembersList[i].gameObject.SetActive(false);
            }

            // The online-status request is sent only after the rows carry their member Ids, so
            // that resOnlineStat replies have rows to match.
            Dictionary<string, string> statData = new Dictionary<string, string>();
            statData["guild"] = GameManager.Client.guildId;
            socketIO.Emit("reqOnlineStat", new JSONObject(statData));

            waitMembers.gameObject.SetActive(false);

            // The maximum of 50 shown here matches the size of the member pool.
            lblMyGuildMemberCount.text = string.Format("{0} / 50", membersDetail.Count);
            lblMyGuildScore.text = string.Format("{0:N0}", guildScore);

            PacketManager.GuildUpdate(GameManager.Client.guildId, new Dictionary<string, object> { { "trophy", guildScore } }, null);

            springMembers.target = new Vector3(0f, 0f, 0f);
            springMembers.enabled = true;
        });
    }
    #endregion

    #region GUI Button Methods
    /// <summary>
    /// Closes the socket first, so leaving the inside view stops guild events. All guild rows are
    /// then hidden while the search runs.
    /// </summary>
    private void GotoRandGuilds()
    {
        socketIO.Close();

        objCreateGuild.SetActive(false);
        objSearchGuild.SetActive(true);
        objInsideGuild.SetActive(false);

        lblNoGuildFounded.gameObject.SetActive(false);
        waitGuild.gameObject.SetActive(true);
        for (int i = 0; i < GuildList.Length; i++)
        {
            GuildList[i].gameObject.SetActive(false);
        }

        // An empty search box sends "none" as the query. At most 20 results are requested, which
        // matches the GuildList pool.
        string searchQuery = "none";
        if (!string.IsNullOrEmpty(txtSearch.value))
            searchQuery = txtSearch.value;

        PacketManager.GuildRandLoad(searchQuery, 20, guildsDetail =>
        {
            if (guildsDetail != null)
            {
                for (int i = 0; i < guildsDetail.Count; i++)
                {
                    var guild = guildsDetail[i];

                    var members = guild["members"] as JArray;
                    int memberCount = 0;
                    // Only non-empty entries in the members array are counted toward the member
                    // count.
                    foreach (var item in members)
                    {
                        if (string.IsNullOrEmpty(item.ToString()))
                            continue;
                        memberCount++;
                    }
                    GuildList[i].Initialize(guild["_id"].ToString(), guild["name"].ToString(), int.Parse(guild["trophy"].ToString()), memberCount, int.Parse(guild["flag"].ToString()), true);
                }
            }
            else
            {
                // A null result shows the no-guild label. The guild rows stay hidden because they
                // were all deactivated before the request.
                lblNoGuildFounded.gameObject.SetActive(true);
            }
            waitGuild.gameObject.SetActive(false);
        });
    }

    public void GotoInsideGuild()
    {
        objCreateGuild.SetActive(false);
        objSearchGuild.SetActive(false);
        objInsideGuild.SetActive(true);

        // Connects before registering handlers. The "connected" handler then finishes setup, so
        // both scroll views and the chat and aid buttons stay off until it runs.
        socketIO.Connect();
        Events();

        ScrollViewChat.SetActive(false);
        ScrollViewAid.SetActive(false);

        btnChat.isEnabled = false;
        btnAid.isEnabled = false;
        btnExitGuild.isEnabled = true;
        
        waitChat.gameObject.SetActive(true);
        waitMembers.gameObject.SetActive(true);
    }

    public void GotoCreateGuild_Clicked()
    {
        objCreateGuild.SetActive(true);
        objSearchGuild.SetActive(false);
        objInsideGuild.SetActive(false);
    }

    public void btnCreateGuild_Clicked()
    {
        // The new guild is created first. Its id is then passed to GuildChange with true, and only
        // after that call returns does the inside view open.
        PacketManager.GuildCreate(txtGuilName.value, txtGuildDesc.value, 0, guildId =>
        {
            PacketManager.GuildChange(guildId, true, body =>
            {
                GotoInsideGuild();
            });
        });
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
    }

    public override void Hide()
    {
        base.Hide();

        // socketIO is only assigned in Start, hence the check. Before closing, the player is
        // announced as offline ("0") to the guild so other members can update their indicator.
        if (socketIO != null)
        {
            Dictionary<string, string> statData = new Dictionary<string, string>();
            statData["_id"] = GameClient.MainId;
            statData["online"] = "0";
            statData["reciever"] = GameManager.Client.guildId;
            socketIO.Emit("resOnlineStat", new JSONObject(statData));

            socketIO.Close();
        }            
    }

    public void btnSearchGuild_Clicked()
    {
        GotoRandGuilds();
    }

    public void btnExitGuild_Clicked()
    {
        // The button is disabled while the leave request is pending and re-enabled when it
        // returns, just before the search panel opens.
        btnExitGuild.isEnabled = false;
        PacketManager.GuildChange(GameManager.Client.guildId, false, body =>
        {
            btnExitGuild.isEnabled = true;
            GotoRandGuilds();
        });
    }

    public void btnSendChat_Clicked()
    {
        // Empty input sends nothing. Otherwise the message uses the same id:name:text layout that
        // RefreshChats splits on, and both the input and its label are cleared after sending.
        if (string.IsNullOrEmpty(txtMessage.value))
            return;
        Dictionary<string, string> chatData = new Dictionary<string, string>();
        chatData["guild"] = GameManager.Client.guildId;
        chatData["message"] = string.Format("{0}:{1}:{2}", GameClient.MainId, GameManager.Client.name, GUIManager.Unmark(txtMessage.value));
        socketIO.Emit("chat", new JSONObject(chatData));

        txtMessage.value = string.Empty;
        lblMessage.text = string.Empty;
    }

    public void btnAidRequest_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Aid, string.Empty);
    }

    public void SendAidRequest(AidKind kind, int uid)
    {
        Dictionary<string, string> aidData = new Dictionary<string, string>();
        aidData["guild"] = GameManager.Client.guildId;
        // Produces the six-field layout RefreshAids expects. For example, uid 7 gives
        // "<MainId>:<name>:<kind>:7:0:0", with the time and card count starting at 0.
        aidData["request"] = string.Format("{0}:{1}:{2}:{3}:0:0", GameClient.MainId, GameManager.Client.name, kind.ToString(), uid);
        socketIO.Emit("aidRequest", new JSONObject(aidData));
    }

    /// <summary>
    /// Swaps the tab button sprites so the chat tab looks selected, and shows only the chat scroll
    /// view. ShowAidList does the reverse.
    /// </summary>
    public void ShowChatList()
    {
        btnChat.normalSprite = "slice Main Button On";
        btnAid.normalSprite = "slice Main Button Off";

        ScrollViewChat.gameObject.SetActive(true);
        ScrollViewAid.gameObject.SetActive(false);
    }

    public void ShowAidList()
    {
        btnChat.normalSprite = "slice Main Button Off";
        btnAid.normalSprite = "slice Main Button On";

        ScrollViewChat.gameObject.SetActive(false);
        ScrollViewAid.gameObject.SetActive(true);
    }
    #endregion

    private void Update()
    {
        base.Update();

        // Each container keeps its authored width and slides by it. For example, with
        // InitValueLeft = 300, a ShowPercent of 0 puts the left container at -300..0, off-screen;
        // at 1 it sits at 0..300, in its authored position.
        LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1f));
        LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * (ShowPercent));

        RightContainer.leftAnchor.absolute = (int)(InitValueRight * (ShowPercent));
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1f));

        TopContainer.bottomAnchor.absolute = (int)(InitValueTop * (ShowPercent));
        TopContainer.topAnchor.absolute = (int)(InitValueTop * (ShowPercent - 1f));

        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1f));
        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * (ShowPercent));

        // The main container fades in step with the slide, from fully transparent at 0 to opaque
        // at 1.
        MainContainer.alpha = ShowPercent;
    }


}

/*
 * Queues requests to the game server and sends them one at a time from Unity's per-frame Update,
 * sending the request at the head again each time TimeOut passes without a reply. The static
 * helpers first change the local GameClient in GameManager.Client, then queue a save of the
 * changed fields through the ClientUpdate overloads, so local state runs ahead of the server and
 * replies arrive in queue order. Other helpers load players, guilds, events and leaderboards and
 * pass parsed results to caller callbacks, which get null when a request fails and is not retried.
 * MissionOnlineStart has to run before MissionOnlineFinished, because the trophies it holds back
 * in MissionTrophyTaken are added back at the finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PacketManager : MonoBehaviour
{
	public enum MissionResult { Win, Lose, Draw }
	/// <summary>
	/// When an Online packet fails, the update loop shows NoConnection. An Offline packet fails
	/// without showing anything.
	/// </summary>
	public enum PacketType { Offline, Online }

	/// <summary>
	/// One queued request and the callback that gets its reply. Only one packet is in flight at a
	/// time, so callbacks run in the order the packets were added.
	/// </summary>
	public class Packet
	{
		/// <summary>
		/// HTTP verb passed to ServerManager.SendRequest. Every packet in this class uses "GET" or
		/// "PUT".
		/// </summary>
		public string Kind;
		public PacketType PType;
		public ResponsiveServer ResServer;
		public string Url;
		public string ExtraInfo;
		public Action<string> Callback;
		public Dictionary<string, object> JsonDic;
		/// <summary>
		/// When true, a failed reply leaves the packet at the head of the queue, and it is sent
		/// again once the timer runs out. When false, a failed reply drops the packet and calls its
		/// callback with null.
		/// </summary>
		public bool Retry;

		/// <summary>
		/// Every packet built in this class keeps retry false, apart from the guild packets, which
		/// pass it explicitly but also as false.
		/// </summary>
		public Packet(string kind, PacketType ptype, string url, string extraInfo, Dictionary<string, object> jsonDic, Action<string> callback, bool retry = false, ResponsiveServer resServer = ResponsiveServer.Default)
		{
			Kind = kind;
			PType = ptype;
			Url = url;
			Callback = callback;
			JsonDic = jsonDic;
			ExtraInfo = extraInfo;
			Retry = retry;
			ResServer = resServer;
		}
	}

	public class randGuild
	{
		public string _id;
		public int flag;
		public string name;
		public int trophy;

		public randGuild(){}
	}

	//*****************************************************************

	private static PacketManager Me = null;
	/// <summary>
	/// Static, so every caller shares one queue. It holds boxed Packet objects and is read back
	/// with an 'as Packet' cast.
	/// </summary>
	private static Queue PacketQueue = new Queue();
	private static int MaxLeaderBoardUsers = 100;
	/// <summary>
	/// Set by MissionOnlineStart when a mission begins and added back to the trophy count in
	/// MissionOnlineFinished.
	/// </summary>
	internal static int MissionTrophyTaken = 0;

	/// <summary>
	/// Seconds left before the head packet is sent again. A value of zero or less means it is time
	/// to send.
	/// </summary>
	private float Timer = 0;
	private int Retry = 0;
	/// <summary>
	/// In seconds, because Timer is reduced by Time.deltaTime each frame.
	/// </summary>
	public float TimeOut = 10;
	public int RetryCount = 5;

	public GUINoConnection NoConnection;

	//*****************************************************************

	private void Awake()
	{
		Me = this;
	}

	/// <summary>
	/// Each frame this sends the head packet whenever the timer has run out. If no reply comes
	/// within TimeOut seconds, the same packet is sent again. The packet leaves the queue only
	/// inside the reply callback.
	/// </summary>
	private void Update()
	{
		if (PacketQueue.Count == 0)
			return;

		if (Timer <= 0)
		{
			// Peek instead of Dequeue, so the packet stays at the head until a reply decides its
			// fate.
			Packet packet = PacketQueue.Peek() as Packet;
			ZenrilorDebug.Log("ReqUrl: " + packet.Url + "\n", DebugMODE.ExtendedDebug);

			ServerManager.SendRequest(packet.Kind, packet.ResServer, packet.Url, packet.ExtraInfo, packet.JsonDic, (code, body) =>
			{
				// A packet sent again after the timeout gets two replies; only the first one counts.
				if (PacketQueue.Count == 0 || PacketQueue.Peek() != packet)
					return;

				// A 200 reply always removes the packet. The callback then receives the raw body.
				if (code == 200)
				{
					ZenrilorDebug.Log("code[" + code + "] ReqUrl :" + packet.Url + "\n" + body + "\n", DebugMODE.ExtendedDebug);

					PacketQueue.Dequeue();
					Retry = 0;
					// Setting Timer to zero lets the next queued packet go out on the next frame
					// without waiting out the timeout.
					Timer = 0;

					if (packet.Callback != null)
						packet.Callback(body);
				}
				else
				{
					ZenrilorDebug.Log(String.Format("Is User Offline? {0}:{1} {2} {3}", packet.Kind, packet.Url, packet.ExtraInfo, packet.PType));
					ZenrilorDebug.LogError("code[" + code + "] ReqUrl: " + packet.Url + "\n" + body + "\n");

					if (packet.PType == PacketType.Online)
						NoConnection.Show();

					// With Retry set, nothing is removed here, so the timer that is already
					// running sends the packet again after TimeOut seconds.
					if (!packet.Retry)
					{
						PacketQueue.Dequeue();
						Retry = 0;
						Timer = 0;

						if (packet.Callback != null)
							packet.Callback(null);
					}
				}
			});

			// This starts the timeout window for the request just sent.
			Timer = TimeOut;
			Retry++;
		}

		Timer -= Time.deltaTime;
	}

	/// <summary>
	/// Only queues the packet. Update sends it later, after every packet that was added before it.
	/// </summary>
	public static void AddPacket(Packet packet)
	{
		PacketQueue.Enqueue(packet);
	}

	/// <summary>
	/// Gives the player a chest's rewards. Money and gold are added right away, and card parts are
	/// spread over random cards by rarity. If clientChestSlot is 0 or more, the slot is emptied and
	/// later chests move forward. The out values report what was given. Ends by queuing a save.
	/// </summary>
	public static void ChestOpen(int chestUID, bool buyChest, out int Money, out int Gold, out int[] CardIDs, out int[] CardCnts, int clientChestSlot)
	{
		GameClient client = GameManager.Client;
		CommonDB.ChestData Chest = CommonDB.Chests[chestUID];

		// Having the "subs_item" PlayerPrefs key doubles money and gold. For example, a chest with
		// Money 100 gives 200.
		int mltplyr = 1;
		if (PlayerPrefs.HasKey("subs_item"))
			mltplyr = 2;

		Money = Chest.Money * mltplyr;
		Gold = Chest.Gold * mltplyr;

		// Arrays sized CardsCnt. Only counts 2 to 5 fill them below.
		CardIDs = new int[Chest.CardsCnt];
		CardCnts = new int[Chest.CardsCnt];

		client.money += Money;
		client.gold += Gold;

		if (buyChest)
		{
			// The purchase price is taken after the chest's own gold is added, so the net change
			// is Chest.Gold × multiplier − BuyGold.
			client.gold -= Chest.BuyGold;
			ZenrilorAnalytics.AddTag("chest_bought", Chest.BuyGold);
		}

		if (Chest.CardsCnt == 2)
		{
			CardIDs[0] = CommonDB.FindRandomCard(CardMain.Rarity.Common).UID;
			CardIDs[1] = CommonDB.FindRandomCard(CardMain.Rarity.Common).UID;
			// Unity's integer Random.Range leaves out its upper bound, and the bounds use integer
			// division. With Common 30 the first card gets 10 to 19 parts and the second gets the
			// remaining 11 to 20. The total is always exactly Common.
			CardCnts[0] = UnityEngine.Random.Range(Chest.Common / 3, 2 * Chest.Common / 3);
			CardCnts[1] = Chest.Common - CardCnts[0];
		}
		if (Chest.CardsCnt == 3)
		{
			CardIDs[0] = CommonDB.FindRandomCard(CardMain.Rarity.Common).UID;
			CardIDs[1] = CommonDB.FindRandomCard(CardMain.Rarity.Common).UID;
			CardIDs[2] = CommonDB.FindRandomCard(CardMain.Rarity.Rare).UID;
			CardCnts[0] = UnityEngine.Random.Range(Chest.Common / 3, 2 * Chest.Common / 3);
			CardCnts[1] = Chest.Common - CardCnts[0];
			CardCnts[2] = Chest.Rare;
		}
		else if (Chest.CardsCnt == 4)
		{
			CardIDs[0] = CommonDB.FindRandomCard(CardMain.Rarity.Common).UID;
			CardIDs[1] = CommonDB.FindRandomCard(CardMain.Rarity.Common).UID;
			CardIDs[2] = CommonDB.FindRandomCard(CardMain.Rarity.Rare).UID;
			CardIDs[3] = CommonDB.FindRandomCard(CardMain.Rarity.Epic).UID;
			CardCnts[0] = UnityEngine.Random.Range(Chest.Common / 3, 2 * Chest.Common / 3);
			CardCnts[1] = Chest.Common - CardCnts[0];
			CardCnts[2] = Chest.Rare;
			CardCnts[3] = Chest.Epic;
		}
		else if (Chest.CardsCnt == 5)
		{
			CardIDs[0] = CommonDB.FindRandomCard(CardMain.Rarity.Common).UID;
			CardIDs[1] = CommonDB.FindRandomCard(CardMain.Rarity.Common).UID;
			CardIDs[2] = CommonDB.FindRandomCard(CardMain.Rarity.Rare).UID;
			CardIDs[3] = CommonDB.FindRandomCard(CardMain.Rarity.Rare).UID;
			CardIDs[4] = CommonDB.FindRandomCard(CardMain.Rarity.Epic).UID;
			CardCnts[0] = UnityEngine.Random.Range(Chest.Common / 3, 2 * Chest.Common / 3);
			CardCnts[1] = Chest.Common - CardCnts[0];
			// Rare parts are split between two rare cards the same way as the common split. For
			// example, Rare 9 gives the first card 3 to 5 and the second the remaining 4 to 6.
			CardCnts[2] = UnityEngine.Random.Range(Chest.Rare / 3, 2 * Chest.Rare / 3);
			CardCnts[3] = Chest.Rare - CardCnts[2];
			CardCnts[4] = Chest.Epic;
		}

		// Two random picks of the same rarity may return the same card. Its parts then add up on
		// one unit entry. A unit still at level 0 is raised to level 1, which unlocks it.
		for (int i = 0; i < Chest.CardsCnt; i++)
		{
			if (client.units_data[CardIDs[i]].Level == 0)
				client.units_data[CardIDs[i]].Level = 1;

			client.units_data[CardIDs[i]].Parts += CardCnts[i];
		}

		//To Clear Prize Chest
		if (clientChestSlot >= 0)
		{
			// An emptied slot is marked with ChestID -1 and FinishTime -1. These are the same
			// markers the compaction loop and MissionOnlineFinished look for.
			client.chestlist_data[clientChestSlot].ChestID = -1;
			client.chestlist_data[clientChestSlot].FinishTime = -1;
		}

		if (clientChestSlot >= 0)
		{
			// One left-to-right pass moves each chest into an empty slot just before it, which
			// closes a single gap. For example, [A,-1,B,C] becomes [A,B,-1,C] and then [A,B,C,-1].
			for (int i = 1; i < client.chestlist_data.Length; i++)
			{
				if (client.chestlist_data[i].ChestID != -1 && client.chestlist_data[i - 1].ChestID == -1)
				{
					client.chestlist_data[i - 1].ChestID = client.chestlist_data[i].ChestID;
					client.chestlist_data[i - 1].FinishTime = client.chestlist_data[i].FinishTime;
					client.chestlist_data[i].ChestID = -1;
					client.chestlist_data[i].FinishTime = -1;
				}
			}
		}

		// Some of these fields are not changed in this method but are saved with it.
		ClientUpdate("gold", "money", "units_data", "chestlist_data", "chest_end_time", "vicchest_winno", "vicchest_end_time");
	}

	public static void ClientChangeAvatar(int avatarNo)
	{
		GameManager.Client.avatar_no = avatarNo;
		GUIFiller.UpdateClientAvatar();
		ClientUpdate("avatar_no");
	}

	public static void ClientChangeName(string newName)
	{
		// The name is passed through GUIManager.Unmark before it is stored and saved.
		GameManager.Client.name = GUIManager.Unmark(newName);
		GUIFiller.UpdateClientName();
		ClientUpdate("name");
	}

	public static void ClientLaterUpdate()
	{
		// Pulls changes the server has queued for this player, as absolute sets, relative
		// additions and a support answer, then applies them locally and saves the whole client.
		AddPacket(new Packet("GET", PacketType.Offline, "later/" + GameClient.MainId, null, null, delegate(string body)
		{
			// A null body means the request failed. "none" means nothing is waiting.
			if (body == null || body == "none")
				return;
			
			if (body == "locked")
			{
				StartMessage.Show(StartMessage.START_MSG.Locked);
				return;
			}

			// The reply must be a JSON object containing the keys later_set, later_add and
			// later_support, because the Dictionary indexer below throws for a missing key.
			var optionsDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(body);

			// If all three entries are empty, there is nothing to apply, so no full save is
			// queued.
			if(optionsDict["later_set"] == string.Empty && optionsDict["later_add"] == string.Empty && optionsDict["later_support"] == string.Empty)
				return;

			LaterCalc(optionsDict["later_set"], false);
			LaterCalc(optionsDict["later_add"], true);
			LaterSupport(optionsDict["later_support"]);
			GameManager.Client.UpdateLocalClient();
			ClientUpdate();
		}));
	}

	/// <summary>
	/// Applies a JSON map from field name to "type$value". relative=true adds to the current value,
	/// and false replaces it. Quote characters are stripped first. For example, relative "int$5"
	/// turns a stored 20 into 25.
	/// </summary>
	static void LaterCalc(string set, bool relative)
	{
		var changes = JsonConvert.DeserializeObject<Dictionary<string, string>>(set);

		if (changes == null)
			return;

		foreach (KeyValuePair<string, string> entry in changes)
		{
			string laterTag = entry.Key;
			// Every value must contain a '$', because index [1] of the split is read.
			string laterType = entry.Value.Replace("\"", string.Empty).Split('$')[0];
			string laterValue = entry.Value.Replace("\"", string.Empty).Split('$')[1];

			// Fields the client does not already have are skipped, so the server cannot add new
			// keys.
			if (!GameManager.Client.MongoClient.ContainsKey(entry.Key))
				continue;
			
			// Types other than string, int and float are ignored.
			switch (laterType)
			{
				case "string":
					GameManager.Client.MongoClient[laterTag] = laterValue;
					break;
				
				case "int":
					if (relative)
						GameManager.Client.MongoClient[laterTag] = int.Parse(laterValue) + int.Parse(GameManager.Client.MongoClient[laterTag].ToString());
					else
						GameManager.Client.MongoClient[laterTag] = int.Parse(laterValue);
					break;
				
				case "float":
					if (relative)
						GameManager.Client.MongoClient[laterTag] = float.Parse(laterValue, System.Globalization.CultureInfo.InvariantCulture) + float.Parse(GameManager.Client.MongoClient[laterTag].ToString());
					else
						GameManager.Client.MongoClient[laterTag] = float.Parse(laterValue, System.Globalization.CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	/// <summary>
	/// An empty answer is ignored. Otherwise it is stored and SupportSent is reset to 0.
	/// </summary>
	static void LaterSupport(string supportAnswer)
	{
		if (supportAnswer == string.Empty)
			return;

		PlayerPrefs.SetString("SupportAnswer", supportAnswer);
		PlayerPrefs.SetInt("SupportSent", 0);
	}

	/// <summary>
	/// Fills loadedClient with the server's record for clientId, copying only keys that
	/// loadedClient already has, and then passes the raw body to func. A failed request has a null
	/// body, so StartsWith throws and the catch passes null to func.
	/// </summary>
	public static void ClientLoad(string clientId, GameClient loadedClient, Action<string> func)
	{
		AddPacket(new Packet("GET", PacketType.Online, "client_id/" + clientId, null, null, delegate(string body)
		{
			try
			{
                // A locked account is passed through unchanged so that the caller can react to it.
                if (body.StartsWith("locked"))
                {
                    if (func != null)
                        func(body);
					return;
                }

				var clientData = JsonConvert.DeserializeObject<Dictionary<string, object>>(body);
                foreach (string key in clientData.Keys)
                {
                    if (loadedClient.MongoClient.ContainsKey(key))
                        loadedClient.MongoClient[key] = clientData[key];
                }
				loadedClient.UpdateLocalClient();

				if (func != null)
					func(body);
			}
			catch (Exception e)
			{
				ZenrilorDebug.LogError("Unable To Load Client! " + e.Message);

				if (func != null)
					func(null);
			}
		}));
	}

	/// <summary>
	/// Requests several players at once and hands them to func as a JArray. func gets null if
	/// parsing fails.
	/// </summary>
	public static void ClientMultiLoad(JArray userIds, string detail, string sortBy, int ascending, Action<JArray> func)
	{
		Dictionary<string, object> sendDic = new Dictionary<string, object>();
		sendDic["userIds"] = userIds;
		sendDic["detail"] = detail;
		sendDic["sortBy"] = sortBy;
		sendDic["ascending"] = ascending;

		AddPacket(new Packet("PUT", PacketType.Online, "clients", null, sendDic, delegate(string body)
		{
			JArray users = null;
			try
			{
				// The reply is a bare JSON array, so it is wrapped as {"users":[...]} before being
				// parsed as an object. For example, [{"a":1}] becomes {"users":[{"a":1}]}.
				body = string.Format("{{\"users\":{0}}}", body);
				users = JsonConvert.DeserializeObject<Dictionary<string, object>>(body)["users"] as JArray;

				if (func != null)
					func(users);
			}
			catch (Exception e)
			{
				ZenrilorDebug.LogError("Unable To Load Multi Clients! " + e.Message);

				if (func != null)
					func(users);
			}
		}));
	}

	/// <summary>
	/// Sends every field of the local client, so it should be called once MongoClient is filled.
	/// </summary>
	public static void ClientNew(Action<string> callBack)
	{
		AddPacket(new Packet("PUT", PacketType.Offline, "client", null, GameManager.Client.MongoClient, callBack));
	}

	/// <summary>
	/// Replaces the local account with the one identified by client_no and password. If the built
	/// username equals the current player's username, it stops early with the own-code message.
	/// </summary>
	public static void ClientRestore(int client_no, int password)
	{
		string client_un = string.Format("{0}-{1}", GameClient.ClientNoToInvID(client_no), password);
		if (GameClient.MainUsername == client_un)
		{
			GUIManager.Me.GoBack();
			GUIManager.ShowToast(GameDic.tr(Dic.inv_my_code), 1);
			return;
		}

		Dictionary<string, object> sendDic = new Dictionary<string, object>();

		AddPacket(new Packet("PUT", PacketType.Online, "client_restore/" + client_no + "/" + client_un, null, sendDic, delegate(string body)
		{
			if (body == "none")
			{
				GUIManager.ShowToast(GameDic.tr(Dic.inv_incorrect_id), 1);
				return;
			}

			// The reply must contain _id, client_un and client_no, because they are read by key
			// below.
			var restoredData = JsonConvert.DeserializeObject<Dictionary<string, string>>(body);
            // A new client receives only the keys it already knows. Its MongoClient then replaces
            // the current one, and the result is saved to PlayerPrefs.
            GameClient tempClient = new GameClient(false);
            foreach (string key in restoredData.Keys)
                if (tempClient.MongoClient.ContainsKey(key))
                    tempClient.MongoClient[key] = restoredData[key];
            tempClient.UpdateLocalClient();

            GameManager.Client.MongoClient = tempClient.MongoClient;
            GameManager.Client.UpdateLocalClient();
            GameManager.Client.SaveToPrefs();

            GameClient.MainId = restoredData["_id"];
            GameClient.MainUsername = restoredData["client_un"];
            GameClient.MainNo = int.Parse(restoredData["client_no"]);
			GameManager.Me.MainClientLoadFinished();

			GUIManager.Me.GoBack();
			// The restored account takes full effect only after a restart, as the toast tells the
			// player.
			GUIManager.ShowToast(GameDic.tr(Dic.restart_to_take_effect), 1);
		}));
	}

	/// <summary>
	/// Saves every field except those in GameClient.dontSaveImplicitly, with a callback that does
	/// nothing.
	/// </summary>
	public static void ClientUpdate()
	{
		ClientUpdate(delegate(string body)
		{
			return;
		});
	}

	/// <summary>
	/// Saves only the named fields, with no extra info and no callback.
	/// </summary>
	public static void ClientUpdate(params string[] keys)
	{
		ClientUpdate(null, null, keys);
	}

	public static void ClientUpdate(Action<string> callBack)
	{
		ClientUpdate(null, callBack);
	}

	public static void ClientUpdate(Action<string> callBack, params string[] keys)
	{
		ClientUpdate(null, callBack, keys);
	}

	public static void ClientUpdate(string extraInfo, Action<string> callBack)
	{
		ClientUpdate(extraInfo, callBack, null);
	}

	/// <summary>
	/// All the overloads arrive here. It saves to PlayerPrefs first, then builds the PUT body from
	/// either the named keys or every key not in dontSaveImplicitly, and queues it as an Offline
	/// packet.
	/// </summary>
	public static void ClientUpdate(string extraInfo, Action<string> callBack, params string[] keys)
	{
		GameManager.Client.SaveToPrefs();

		Dictionary<string, object> sendDic = new Dictionary<string, object>();

		// Passing no keys, or a null array, means a full save.
		if (keys == null || keys.Length == 0)
		{
			foreach (string key in GameManager.Client.MongoClient.Keys)
			{
				bool dontStore = false;
				foreach (string dontStoreKey in GameClient.dontSaveImplicitly)
					if (key == dontStoreKey)
						dontStore = true;

				if (!dontStore)
					sendDic.Add(key, GameManager.Client.MongoClient[key]);
			}
		}
		else
		{
			foreach (string key in keys)
			{
				if (!GameManager.Client.MongoClient.ContainsKey(key))
					UnityEngine.Debug.LogError("Client Dont Have Key : " + key);

				// sendDic.Add throws if the same key is given twice, so keys must be distinct.
				sendDic.Add(key, GameManager.Client.MongoClient[key]);
			}
		}

		AddPacket(new Packet("PUT", PacketType.Offline, "client_id/" + GameClient.MainId, extraInfo, sendDic, delegate(string body)
		{
			try
			{
				// "none" means the server has no client with this id. The stored ClientId is
				// deleted and callBack is not called. Any other body, including null on failure,
				// is passed to callBack.
				if (body == "none")
				{
					//No Client With This Id! Corrupted! Clear Prefs
					PlayerPrefs.DeleteKey("ClientId");
				}
				else if (callBack != null)
					callBack(body);
			}
			catch (Exception e)
			{ }
		}));
	}

	/// <summary>
	/// Downloads a named file and hands the raw body to the callback, or null if the request fails.
	/// </summary>
	public static void GetCommonDB(string dbName, Action<string> callback)
	{
		AddPacket(new Packet("GET", PacketType.Offline, "files/" + dbName, null, null, callback));
	}

	public static void EventLoad()
	{
		AddPacket(new Packet("GET", PacketType.Offline, "files/Events.info", null, null, delegate(string body)
		{
			try
			{
				string[] lines = body.Split('\n');
				// The first two lines of the file are skipped. For example, a 5-line body gives 3
				// event rows. A body with fewer than two lines throws here, and the catch logs a
				// message.
				string[] eventRows = new string[lines.Length - 2];
				for (int i = 2; i < lines.Length; i++)
					eventRows[i - 2] = lines[i];

				EventManager.Me.ResetFromDB(eventRows);
			}
			catch (Exception e)
			{
				ZenrilorDebug.Log(GameDic.tr(Dic.unexpected_error));
			}
		}));
	}

	/// <summary>
	/// getIn=true sends afterId set to the player's id, which means joining. false sends prevId,
	/// which means leaving. Only after a reply does it set guildId, or "none" when leaving, and
	/// save it.
	/// </summary>
	public static void GuildChange(string guildId, bool getIn, Action<string> callBack)
	{
		Dictionary<string, object> sendDic = new Dictionary<string, object>();

		if (getIn)
		{
			sendDic["prevId"] = null;
			sendDic["afterId"] = GameClient.MainId;
		}
		else
		{
			sendDic["prevId"] = GameClient.MainId;
			sendDic["afterId"] = null;
		}

		AddPacket(new Packet("PUT", PacketType.Online, "guild/clients/" + guildId, null, sendDic, delegate(string body)
		{
			// A failed request leaves guildId unchanged and does not call callBack.
			if (body == null)
				return;

			if (getIn)
				GameManager.Client.guildId = guildId;
			else
				GameManager.Client.guildId = "none";
			
			ClientUpdate("guildId");

			if (callBack != null)
				callBack(body);
		}, false, ResponsiveServer.GuildServer));
	}

	/// <summary>
	/// Asks the guild server to create a guild led by this player and passes the new guild id to
	/// callBack.
	/// </summary>
	public static void GuildCreate(string name, string description, int flag, Action<string> callBack = null)
	{
		Dictionary<string, object> sendDic = new Dictionary<string, object>();
		sendDic["leader"] = GameClient.MainId;
		sendDic["name"] = name;
		sendDic["description"] = description;
		sendDic["flag"] = flag;
		AddPacket(new Packet("PUT", PacketType.Offline, "guild/new/" + ServerManager.ProjectName, null, sendDic, delegate(string guildId)
		{
			try
			{
				// The returned id has its quote characters removed, so "\"abc\"" is passed as abc.
				if (guildId == null || guildId == "none")
					GUIManager.ShowToast(GameDic.tr(Dic.unexpected_error), 1);
				else if (callBack != null)
					callBack(guildId.Replace("\"", ""));
			}
			catch (Exception e)
			{
				GUIManager.ShowToast(GameDic.tr(Dic.unexpected_error), 1);
			}
		}, false, ResponsiveServer.GuildServer));
	}

	/// <summary>
	/// func gets the parsed guild. It gets null when the guild is locked, the request fails or
	/// parsing throws.
	/// </summary>
	public static void GuildLoad(string guildId, Action<Dictionary<string, object>> func)
	{
		AddPacket(new Packet("GET", PacketType.Online, "guild/id/" + guildId, null, null, delegate(string body)
		{
			Dictionary<string, object> guild = null;
			try
			{
				if (body.StartsWith("locked"))
                {
                    if (func != null)
						func(guild);
					return;
                }

				guild = JsonConvert.DeserializeObject<Dictionary<string, object>>(body);

				if (func != null)
					func(guild);
			}
			catch (Exception e)
			{
				ZenrilorDebug.LogError("Unable To Load Guild! " + e.Message);

				if (func != null)
					func(guild);
			}
		}, false, ResponsiveServer.GuildServer));
	}

	/// <summary>
	/// search and limit go into the URL path exactly as given.
	/// </summary>
	public static void GuildRandLoad(string search, int limit, Action<List<Dictionary<string, object>>> func)
	{
		AddPacket(new Packet("GET", PacketType.Online, "guild/rand/"+ServerManager.ProjectName+"/" + search+"/" + limit, null, null, delegate(string body)
		{
			List<Dictionary<string, object>> guilds = null;
			try
			{
				// An empty or null body, such as a failed request, gives func null.
				if (string.IsNullOrEmpty(body))
				{
					func(null);
					return;
				}

				guilds = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(body);

				if (func != null)
					func(guilds);
			}
			catch (Exception e)
			{
				ZenrilorDebug.LogError("Unable To Load Guilds! " + e.Message);

				if (func != null)
					func(guilds);
			}
		}, false, ResponsiveServer.GuildServer));
	}

	/// <summary>
	/// sendDic goes to the server unchanged. A "none" reply is ignored, and any other body is
	/// passed to callBack.
	/// </summary>
	public static void GuildUpdate(string guildId, Dictionary<string, object> sendDic, Action<string> callBack = null)
	{
		AddPacket(new Packet("PUT", PacketType.Offline, "guild/update/" + guildId, null, sendDic, delegate(string body)
		{
			try
			{
				if (body == "none")
				{}
				else if (callBack != null)
					callBack(body);
			}
			catch (Exception e)
			{}
		}, false, ResponsiveServer.GuildServer));
	}

	/// <summary>
	/// Asks for at most MaxLeaderBoardUsers (100) entries of the given board. The raw body goes to
	/// callBack.
	/// </summary>
	public static void LeaderBoard(int leaderBoardNo, Action<string> callBack)
	{
		AddPacket(new Packet("GET", PacketType.Online, "leader_board/" + leaderBoardNo + "/" + MaxLeaderBoardUsers + "/" + GameClient.MainId, null, null, callBack));
	}

	/// <summary>
	/// Asks for an opponent near the player's trophy count. An anonymous opponent made from the
	/// player's own data is used when the server returns none, the player's own id, or a locked or
	/// failed load. Every path ends in GotoArena.
	/// </summary>
	public static void MissionOnlineFindOpp()
	{
		AddPacket(new Packet("GET", PacketType.Online, "find_opp/" + GameManager.Client.trophy, null, null, delegate(string body)
		{
			try
			{
				GameManager.Opponent = new GameClient(false);

				// The server returning the player's own id is treated the same as finding no
				// opponent.
				if (body == null || body == "none" || body == GameClient.MainId)
				{
					CreateAnonymousOpponent();
					GotoArena();
				}
				else
				{
					ClientLoad(body, GameManager.Opponent, delegate(string body2)
					{
						// If the load fails part way, anything already copied into Opponent is
						// replaced by CreateAnonymousOpponent.
						if (body2 == null || body2.StartsWith("locked"))
							CreateAnonymousOpponent();

						GotoArena();
					});
				}
			}
			catch (Exception e)
			{
				GUIManager.ShowToast(GameDic.tr(Dic.unexpected_error), 1);
			}
		}));
	}

	/// <summary>
	/// Starts from the player's own data, then changes the name, shifts trophies by −100 to 99 with
	/// a floor of 0, and picks avatar 0 to 14. For example, 50 trophies with an offset of −80 gives
	/// 0.
	/// </summary>
	static void CreateAnonymousOpponent()
	{
		GameManager.Opponent.MongoClient = GameManager.Client.MongoClient;
		GameManager.Opponent.UpdateLocalClient();

		GameManager.Opponent.name = CommonDB.RandomClientName();
		GameManager.Opponent.trophy += UnityEngine.Random.Range(-100, 100);
		GameManager.Opponent.trophy = Mathf.Max(GameManager.Opponent.trophy, 0);
		GameManager.Opponent.avatar_no = UnityEngine.Random.Range(0, 15);
	}

	static void GotoArena()
	{
		// The arena comes from the player's trophies, not the opponent's.
		GUIManager.GoToSection(SECTION.LoadMission, string.Format("AI;{0}", CommonDB.TrophyToArena(GameManager.Client.trophy)));
	}

	/// <summary>
	/// Works out the result of an online match and applies trophies, money, a possible chest, the
	/// win count and AI difficulty to the player. It then saves those fields and, after the save
	/// reply, queues a game_over report. The out values tell the caller what was given.
	/// </summary>
	public static void MissionOnlineFinished(MissionManager.Mission_ENDREASON reason, out int missionPrize, out int missionTrophy, out CommonDB.ChestData missionChest)
	{
		GameClient client = GameManager.Client;

		missionPrize = 0;
		missionTrophy = 0;
		missionChest = null;

		MissionResult gameResult = MissionResult.Draw;

		// An end reason not listed here stays a Draw, which gives 0 trophies and 0 prize.
		switch (reason)
		{
			case MissionManager.Mission_ENDREASON.PlayerWon:
			case MissionManager.Mission_ENDREASON.OpponentTimeOut:
				gameResult = MissionResult.Win;
				break;
			case MissionManager.Mission_ENDREASON.OpponentWon:
			case MissionManager.Mission_ENDREASON.PlayerTimeOut:
				gameResult = MissionResult.Lose;
				break;
			case MissionManager.Mission_ENDREASON.TimeUp:
				gameResult = MissionResult.Draw;
				break;
		}

		if (gameResult == MissionResult.Win)
		{
			// Trophies for a win are clamp(20 − trophy/100, 7, 20), rounded, plus −3 to 2. At 800
			// trophies this is 12 + (−3..2) = 9 to 14. From 1300 trophies up the base is 7, so a
			// win always gives at least 4.
			missionTrophy = Mathf.RoundToInt(Mathf.Clamp(client.trophy * -0.01f + 20, 7, 20)) + UnityEngine.Random.Range(-3, 3);
			// At 800 trophies the prize is 25 + 4 + (−5..4) = 24 to 33.
			missionPrize = 25 + Mathf.RoundToInt(client.trophy * 0.005f) + UnityEngine.Random.Range(-5, 5);

			//give a random chest to user
			foreach (GameClient.ClientChest chest in client.chestlist_data)
			{
				// Only the first empty slot receives a chest. If every slot is full, missionChest
				// stays null. Setting the fields through the foreach variable compiles only
				// because ClientChest is a class.
				if (chest.ChestID == -1)
				{
					// Range(0,101) gives 0 to 100. That is 71 of 101 outcomes for id 1, 20 for id
					// 2, 5 for id 3 and 5 for id 4, so every draw changes chestID.
					int chance = UnityEngine.Random.Range(0,101);
					int chestID = 0;//Bronz
					if (chance <= 70)
						chestID = 1;//Silver
					else if (chance <= 90)
						chestID = 2;//Gold
					else if (chance <= 95)
						chestID = 3;//Diamond
					else if (chance <= 100)
						chestID = 4;//Emerald

					missionChest = CommonDB.Chests[chestID];
					//Assign Something That Mission Will Win!
					chest.ChestID = chestID;
					// A FinishTime of 0 marks the chest as already finished.
					chest.FinishTime = 0;

					break;
				}
			}

			client.win_no += 1;

			// Wins count toward vicchest_winno only once vicchest_end_time has passed.
			if (GameManager.CurrentTimeRough >= client.vicchest_end_time)
				client.vicchest_winno += 1;
		}
		else if (gameResult == MissionResult.Lose)
		{
			// A loss gives −10 to −5 trophies.
			missionTrophy = -7 + UnityEngine.Random.Range(-3, 3);
			ZenrilorAnalytics.AddTag("lose_no", 1);
		}
		
		// The trophies held back at the start are always added back. For example, 800 becomes 790
		// at the start, and a +12 win ends at 812, while a −7 loss ends at 793. The count never
		// goes below 0.
		client.trophy += missionTrophy + MissionTrophyTaken;
		client.money += (missionPrize + MissionManager.MultiKillMoney);

		// The per-kill bonus applies only from two multi-kills up.
		if (MissionManager.PlayerMultiKillNo >= 2)
			client.money += MissionManager.PlayerMultiKillNo * CommonDB.MultiKillMoney;

		if (client.trophy < 0)
			client.trophy = 0;

		//Save New Dfficulty
		if (missionTrophy > 0)
			client.ai_diff *= 1.05f;
		else
			client.ai_diff *= 0.95f;

		// A win always raises ai_diff by 5%, and a draw or loss lowers it by 5%, before this
		// clamp. For example, 1.45 × 1.05 = 1.5225 is clamped to 1.5.
		client.ai_diff = Mathf.Clamp(client.ai_diff, 0.75f, 1.5f);

		ZenrilorDebug.Log(String.Format("Diff: {0}", client.ai_diff));

		// ClientUpdate calls this callback for any reply except "none", failures included, so
		// game_over is queued after the save reply arrives.
		ClientUpdate(delegate(string code)
		{
			Dictionary<string, object> sendDic = new Dictionary<string, object>();
			sendDic["_id"] = GameClient.MainId;
			sendDic["name"] = client.name;
			sendDic["trophy"] = (int)client.trophy;
			sendDic["xp"] = (int)client.xp;
			sendDic["avatar_no"] = client.avatar_no;

			AddPacket(new Packet("PUT", PacketType.Offline, "game_over", null, sendDic, null));
		}, "money", "trophy", "ai_diff", "win_no", "chestlist_data", "vicchest_winno", "chest_end_time");		
	}

	public static void MissionOnlineStart()
	{
		GameClient client = GameManager.Client;

		// Takes up to 10 trophies, but never more than the player has. At 4 trophies, 4 are taken
		// and 0 remain.
		MissionTrophyTaken = Mathf.Min(client.trophy, 10);
		client.trophy -= MissionTrophyTaken;

		ClientUpdate("trophy");
	}

	public static void Ping(Action<bool> callBack)
	{
		// The stopwatch measures the round trip so the server time can be corrected for network
		// delay.
		Stopwatch timer = Stopwatch.StartNew();

		AddPacket(new Packet("GET", PacketType.Offline, "ping", null, null, delegate(string body)
		{
			timer.Stop();

			// With no reply, serverTime stays at the current time, so the first difference is
			// about zero.
			DateTime serverTime = DateTime.Now;

			if (body != null)
				serverTime = DateTime.Parse(body).ToLocalTime();

			TimeSpan timeDiff = DateTime.Now - serverTime;

			// ElapsedMilliseconds × 0.0005 is half the round trip in seconds. A 400 ms trip takes
			// 0.2 s off the difference.
			GameManager.ServerClientTimeDifference = (int)(timeDiff.TotalSeconds - timer.ElapsedMilliseconds * 0.0005f);
			// Then it subtracts the seconds since CommonDB.BeginningOfTime, less the full round
			// trip in seconds.
			GameManager.ServerClientTimeDifference -= (int)((DateTime.UtcNow - CommonDB.BeginningOfTime).TotalSeconds - timer.ElapsedMilliseconds * 0.001f);

			if (callBack != null)
				callBack(body != null);
		}));
	}

	public static void ShopAdReward(ADReason reason, int prizeID)
	{
		GameClient client = GameManager.Client;

		// The reward multiplier depends on the level derived from the player's xp.
		float ADMult = CommonDB.LevelADPrizeMltplyr(CommonDB.XPToLevel(client.xp));

		switch (reason)
		{
			case ADReason.Chest:
				// Each reason sets its own next-available time, measured from the current rough
				// time.
				client.nxt_vid_chest_time = GameManager.CurrentTimeRough + CommonDB.VidChestTime;
				GUIManager.Me.OpeningChestEffect.StartOpening(1, -1, false);
				ZenrilorAnalytics.AddTag("vid_chest", 1);
				break;

			case ADReason.Gold:
				client.nxt_vid_gold_time = GameManager.CurrentTimeRough + CommonDB.VidGoldTime;
				// Amounts are rounded with Mathf.RoundToInt. For example, 10 × 1.3 gives 13.
				client.gold += Mathf.RoundToInt(CommonDB.VidGoldAmount * ADMult);
				AudioManager.audGathered.Play();
				ZenrilorAnalytics.AddTag("vid_gold", CommonDB.VidGoldAmount * ADMult);
				break;

			case ADReason.Money:
				client.nxt_vid_money_time = GameManager.CurrentTimeRough + CommonDB.VidMoneyTime;
				client.money += Mathf.RoundToInt(CommonDB.VidMoneyAmount * ADMult);
				AudioManager.audGathered.Play();
				ZenrilorAnalytics.AddTag("vid_money", CommonDB.VidMoneyAmount * ADMult);
				break;
		}

		ClientUpdate("gold", "money", "nxt_vid_chest_time", "nxt_vid_gold_time", "nxt_vid_money_time");
	}

	public static void ShopBuyItem(IAPManager.ItemType itemType, int itemId, string token)
	{
		GameClient client = GameManager.Client;
		int goldAmount = 0;
		int tomanAmount = 0;

		switch (itemType)
		{
			case IAPManager.ItemType.Test:
				break;

			case IAPManager.ItemType.Gold:
				goldAmount = CommonDB.BuyGoldItems[itemId].GoldAmount;
				client.gold += goldAmount;
				tomanAmount = CommonDB.BuyGoldItems[itemId].TomanAmount;
				break;

			case IAPManager.ItemType.Subscription:
				break;
		}

		// The purchase type, item and token go to the server as extraInfo with the save.
		string extraInfo = string.Format("extra=iap&itemType={0}&itemId={1}&token={2}", itemType, itemId, token);

		ClientUpdate(extraInfo, delegate(string body)
		{
			return;
		});
		AudioManager.PlayCoinSound();
		GUIManager.Section<WidgetHome>().UpdateGUIInfo();

		// The pending "iap_item" key is removed only after the save has been queued.
		PlayerPrefs.DeleteKey("iap_item");
		PlayerPrefs.Save();

		ZenrilorAnalytics.AddTag(itemType.ToString(), goldAmount);
		ZenrilorAnalytics.TagBuyItem(tomanAmount, string.Format("{0}[{1}]", itemType, itemId));
	}

	public static void ShopBuySaleCard(int itemId, int price, bool buywithgold)
	{
		GameClient client = GameManager.Client;

		// Sale slot data is stored as "UID;parts;flag". Buying writes the same card back with the
		// flag set to 1.
		var props = PlayerPrefs.GetString("Card" + itemId + "Prop").Split(';');

		int CardUID = int.Parse(props[0]);
		int cardPartsCnt = int.Parse(props[1]);

		var Card = CommonDB.AllUnits[CardUID];

		// Price is taken from gold or from money depending on buywithgold.
		if (buywithgold)
		{
			client.gold -= price;
			ZenrilorAnalytics.AddTag("buy_salecard_gold", price);
		}
		else
		{
			client.money -= price;
			ZenrilorAnalytics.AddTag("buy_salecard_mon", price);
		}

		if (client.units_data[Card.UID].Level == 0)
			client.units_data[Card.UID].Level = 1;

		client.units_data[Card.UID].Parts += cardPartsCnt;
		PlayerPrefs.SetString("Card" + itemId + "Prop", Card.UID + ";" + cardPartsCnt + ";" + 1);

		ClientUpdate("gold", "money", "units_data");
		AudioManager.PlayCoinSound();
	}

	public static void ShopExGold(int exItemId)
	{
		GameClient client = GameManager.Client;
		// Swaps GoldAmount gold for MoneyAmount money at the item's fixed rate.
		CommonDB.BuyMoneyData ExItem = CommonDB.ExGold2MoneyItems[exItemId];

		client.money += ExItem.MoneyAmount;
		client.gold -= ExItem.GoldAmount;

		ZenrilorAnalytics.AddTag("shop_buy_oil", ExItem.MoneyAmount);

		ClientUpdate("money", "gold");
	}

	public static void ShopGiftRedeem(string giftcode)
	{
		// Codes are compared without regard to case.
		giftcode = giftcode.ToLower();

		GameClient client = GameManager.Client;

        // A code matching the one stored on the client has already been used, so no reward is
        // given again.
        if (client.gift_code.ToLower() == giftcode)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.gift_used), 1);
        }
        else if (giftcode != CommonDB.GiftCode.ToLower())
		{
			GUIManager.ShowToast(GameDic.tr(Dic.gift_incorrect), 1);
		}
		else
		{
			GUIManager.ShowToast(string.Format(GameDic.tr(Dic.gift_success), CommonDB.GiftGold), 1);
            client.gold += CommonDB.GiftGold;
            client.gift_code = giftcode.ToLower();
			ZenrilorAnalytics.AddTag("shop_gift_gold", CommonDB.GiftGold);

			ClientUpdate("gold", "gift_code");
            GUIManager.Me.GoBack();
		}
	}

	public static void ShopInvRedeem(int inviteID)
	{
		// An id of -1 is always rejected before any request is made.
		if (inviteID == -1)
		{
			GUIManager.ShowToast(GameDic.tr(Dic.inv_incorrect_id), 1);
			return;
		}

		GameClient client = GameManager.Client;
		if (client.inv_redeem)
		{
			GUIManager.ShowToast(GameDic.tr(Dic.inv_used_before), 1);
		}
		else if (inviteID == GameClient.MainNo)
		{
			GUIManager.ShowToast(GameDic.tr(Dic.inv_my_code), 1);
		}
		else
		{
			Dictionary<string, object> sendDic = new Dictionary<string, object>();
			// The server receives the inviter's number and the gold amount. Gold and inv_redeem
			// change only after a reply that is neither null nor "none".
			AddPacket(new Packet("PUT", PacketType.Online, "client_inv/" + inviteID + "/" + CommonDB.InviteRedeemGold, null, sendDic, delegate(string body)
			{
				if (body == null || body == "none")
				{
					GUIManager.ShowToast(GameDic.tr(Dic.inv_incorrect_id), 1);
					return;
				}

                GUIManager.ShowToast(string.Format(GameDic.tr(Dic.inv_success), CommonDB.InviteRedeemGold), 1);
                client.inv_redeem = true;
                client.gold += CommonDB.InviteRedeemGold;
                ClientUpdate("gold", "inv_redeem");
                ZenrilorAnalytics.AddTag("shop_inv_gold", CommonDB.InviteRedeemGold);
			}));
		}
	}

	public static void ShopRefreshSale()
	{
		GameClient client = GameManager.Client;

		// Sale slots 0 to 4 default to unit i with 50 parts and flag 0 the first time through.
		if (!PlayerPrefs.HasKey("Card0Prop"))
		{
			//Be Sure that from now on all cards has prop!
			for (int i = 0; i < 5; i++)
			{
				PlayerPrefs.SetString("Card" + i + "Prop", i + ";" + 50 + ";" + 0);
			}
		}

		// A new sale is rolled only after dailysale_end_time has passed.
		if (client.dailysale_end_time <= GameManager.CurrentTimeRough)
		{
			//random itemed saleCards
			CommonDB.UnitData[] SaleCards = new CommonDB.UnitData[CommonDB.AllUnits.Length];
			for (int i = 0; i < CommonDB.AllUnits.Length; i++)
			{
				SaleCards[i] = CommonDB.AllUnits[i];
			}
			//Shuffle
			for (int i = 0; i < CommonDB.AllUnits.Length; i++)
			{
				var temp = SaleCards[i];
				// A Fisher–Yates shuffle. Each index swaps with a random one from itself to the
				// end, since the upper bound of Range is excluded.
				var randomIndex = UnityEngine.Random.Range(i, CommonDB.AllUnits.Length);
				SaleCards[i] = SaleCards[randomIndex];
				SaleCards[randomIndex] = temp;
			}

			List<CommonDB.UnitData> FilteredSaleCards = new List<CommonDB.UnitData>();
			int MaxArena = CommonDB.TrophyToArena(client.trophy);
			// Keeps only units unlocked at the player's current arena. At least five must be left
			// for the loop below.
			for (int i = 0; i < SaleCards.Length; i++)
			{
				CommonDB.UnitData card = SaleCards[i];
				if (card.UnlockArena <= MaxArena)
				{
					FilteredSaleCards.Add(card);
				}
			}

			for (int i = 0; i < 5; i++)
			{
				int cardPartsCnt = 0;

				// Parts are 2 to 4 times the rarity's minimum. For example, a CommonMinCard of 10
				// gives 20, 30 or 40. Any other rarity gets 0.
				if (FilteredSaleCards[i].Rarity == CardMain.Rarity.Common)
					cardPartsCnt = UnityEngine.Random.Range(2, 5) * CommonDB.CommonMinCard;
				else if (FilteredSaleCards[i].Rarity == CardMain.Rarity.Rare)
					cardPartsCnt = UnityEngine.Random.Range(2, 5) * CommonDB.RareMinCard;
				else if (FilteredSaleCards[i].Rarity == CardMain.Rarity.Epic)
					cardPartsCnt = UnityEngine.Random.Range(2, 5) * CommonDB.EpicMinCard;

				PlayerPrefs.SetString("Card" + i + "Prop", FilteredSaleCards[i].UID + ";" + cardPartsCnt + ";" + 0);
			}

			// The next roll is allowed DailyChestTime after now.
			client.dailysale_end_time = GameManager.CurrentTimeRough + CommonDB.DailyChestTime;
			ClientUpdate("dailysale_end_time");
		}
	}
	
	public static void UnitUpgrade(int unitUID, int upgradeParts, int upgradeXP, int upgradePrice)
	{
		GameClient client = GameManager.Client;
		CommonDB.UnitData Card = CommonDB.AllUnits[unitUID];

		// Pays with parts and money, then adds xp, which can change the level GUIFiller shows.
		client.units_data[unitUID].Level += 1;
		client.units_data[unitUID].Parts -= upgradeParts;
		client.money -= upgradePrice;
		client.xp += upgradeXP;

		ZenrilorAnalytics.AddTag("unit_upgrade", upgradePrice);

		GUIFiller.UpdateClientLevel();
		ClientUpdate("money", "xp", "units_data");
	}

	public static void UnitUpgradeSooner(int unitUID, int upgradeXP, int upgradePrice)
	{
		GameClient client = GameManager.Client;
		CommonDB.UnitData Card = CommonDB.AllUnits[unitUID];
		
		client.units_data[unitUID].Level += 1;
		// The quicker upgrade costs gold and sets parts to zero instead of subtracting them.
		client.units_data[unitUID].Parts = 0;
		client.gold -= upgradePrice;
		client.xp += upgradeXP;

		ZenrilorAnalytics.AddTag("unit_upgrade_sooner", upgradePrice);

		GUIFiller.UpdateClientLevel();
		ClientUpdate("gold", "xp", "units_data");
	}

	public static void UpdateDeck(CardMain[] deckCards)
	{
		// Writes the UIDs in order from slot 0. deckCards must not be longer than deck_data.
		for (int i = 0; i < deckCards.Length; i++)
			GameManager.Client.deck_data[i].CardID = deckCards[i].UID;

		ClientUpdate("deck_data");
	}
}

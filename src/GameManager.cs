/*
 * Boots the game and runs scene loading. Start checks the build version against CommonDB and
 * creates the player and opponent clients. It then either refreshes a stored client or requests a
 * new one, and MainClientLoadFinished marks loading done a second later. Update polls by GUI
 * section: on the splash screen it waits out WaitAtSplash, and elsewhere it watches the async
 * scene loads started by LoadMainBase and LoadMission. Each load is finished in
 * MainBaseLoadingIsDone or MissionLoadingIsDone.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ArabicSupport;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class GameManager : MonoBehaviour
{
	public int Version;
	public static GameManager Me;
	[Header ("MUST BE OFF BEFORE RELEASE")]
	public DebugMODE DebugMode;
	public static bool AllDataGatheredFromServer;
	public static GameClient Client;
	public static GameClient Opponent;
	public static int ServerClientTimeDifference;
	public static bool IsOnSplashScreen = true;

	[Header ("Game ------------------------------")]
	public GameObject[] AllGameObjects;
	public GameDic Dic;
	public MissionManager _MissionManager;//To DeActivate Missions Scripts When Unloading Them
	public LayerMask LayerLevel;

	/// <summary>
	/// Rough server time in whole seconds: unscaled game time minus the stored offset.
	/// </summary>
	public static int CurrentTimeRough {
		get {
			return (int)Time.unscaledTime - GameManager.ServerClientTimeDifference;
		}
	}

	#region VIP
	public static int VIPEndTime;
	#endregion
	#region Facebook
	internal int GiftCodeCRC = -1;
	#endregion
	#region Loading
	public static Game_MODE GameMode;

	/// <summary>
	/// Each pending load is non-null only from its Load call until its matching IsDone handler
	/// clears it.
	/// </summary>
	static AsyncOperation AsyncOpMission;
	static AsyncOperation AsyncUnloadMission;
	bool FirstTimeMainBase = true;

	/// <summary>
	/// Counts finished loading steps; the splash bar shows the count times LoadingStepWeight.
	/// </summary>
	private static int LoadingStepNo = 0;
	[Header ("Loading Packets -----------------------------------")]
	private static float LoadingStepWeight = 1f;
	private static float LoadMainBaseWeight = 0.8f;
	public float WaitAtSplash = 2f;

	#endregion

	public void Init ()
	{

		Application.targetFrameRate = 60;
		Me = this;
		Dic.Init ();
		_MissionManager.FirstTimeInit ();
	}

	void Start ()
	{
		#region check version upgrade
		// Below MinVersion, startup stops with a forced-upgrade message. Below the recommended
		// version, an optional message shows and startup continues.
		if (Version < CommonDB.MinVersion) {
			StartMessage.Show (StartMessage.START_MSG.ForceUpgrade);
			return;
		} else if (Version < CommonDB.RecomandedVersion) {
			StartMessage.Show (StartMessage.START_MSG.OptionalUpgrade);
		}
		#endregion

		ZenrilorDebug.Log ("Game Manager Started!");

		//----------
		Client = new GameClient (false);
		Opponent = new GameClient (false);		

		// A stored client id leads to a refresh from the server; without one, a new client is
		// requested.
		bool GotID = PlayerPrefs.HasKey ("ClientId");

		Client.LoadFromPrefs ();

		if (GotID) {
			ZenrilorDebug.Log ("Client : " + GameClient.MainId);
			PacketManager.ClientUpdate ();
			// Invoke calls the method by name, so MainClientLoadFinished must keep that name.
			Invoke ("MainClientLoadFinished", 1);
		} else {
			// Loading finishes a second after the reply, so MainId is set first; a failed request or
			// parse only logs and leaves the id unset.
			PacketManager.ClientNew (delegate(string body) {
				try {
					Dictionary<string,string> reply = JsonConvert.DeserializeObject<Dictionary<string, string>> (body);
					GameClient.MainId = reply ["client_id"];
					GameClient.MainUsername = reply ["client_un"];
					GameClient.MainNo = int.Parse (reply ["client_no"].ToString ());

				} catch (System.Exception e) {
					ZenrilorDebug.Log ("Can not Create New Client: " + e.Message);
				}
				Invoke ("MainClientLoadFinished", 1);
			});

		}
		if (DebugMode != DebugMODE.OffForRelease) {
			// Any mode other than OffForRelease skips the splash wait.
			WaitAtSplash = 0f;
		}

	}

	public void MainClientLoadFinished ()
	{
		ZenrilorDebug.Log ("Finalizing Client Data!");
		GUIFiller.UpdateClientLevel ();
		GUIFiller.UpdateClientName ();
		GUIFiller.UpdateClientAvatar ();
		GUIFiller.UpdateClientVIPAccount ();

		LoadingStepNo++;
		AllDataGatheredFromServer = true;
		//Analytics
		ZenrilorAnalytics.Initialize ();
		ZenrilorAnalytics.AddTag ("sessions", 1);
		ZenrilorAnalytics.SetTag ("version", Me.Version);

	}


	void Update ()
	{
		if (GUIManager.CurrentSection == null)
			return;

		switch (GUIManager.CurrentSection.Section) {
		#region Splash Screen
		case SECTION.SplashScreen:
			GUIManager.Section<WidgetSplashScreen> ().SetPercent (LoadingStepNo * LoadingStepWeight);
			if (AllDataGatheredFromServer) {
				// The splash ends only after the client data is in and WaitAtSplash has counted
				// below zero.
				if (WaitAtSplash < 0f) {
					IsOnSplashScreen = false;
					MainBaseLoadingIsDone ();
				} else {
					WaitAtSplash -= Time.deltaTime;
				}
			}
			break;
		#endregion
		#region Load Main Base
		case SECTION.LoadMission:
			// The LoadMission and Home cases poll both pending loads in the same way, so whichever
			// load finishes completes its transition.
			if (AsyncUnloadMission != null) {
				if (AsyncUnloadMission.isDone) {
					MainBaseLoadingIsDone ();
				} else {
					GUIManager.Section<WidgetLoadMission> ().SetPercent (AsyncUnloadMission.progress);
				}
			} 
			if (AsyncOpMission != null) {
				if (AsyncOpMission.isDone) {
					MissionLoadingIsDone ();
				} else {
					GUIManager.Section<WidgetLoadMission> ().SetPercent (AsyncOpMission.progress);
				}
			}
			break;
		#endregion
		#region Load Mission
		case SECTION.Home:
			if (AsyncUnloadMission != null) {
				if (AsyncUnloadMission.isDone) {
					MainBaseLoadingIsDone ();
				} else {
					GUIManager.Section<WidgetLoadMission> ().SetPercent (AsyncUnloadMission.progress);
				}
			} 
			if (AsyncOpMission != null) {
				if (AsyncOpMission.isDone) {
					MissionLoadingIsDone ();
				} else {
					GUIManager.Section<WidgetLoadMission> ().SetPercent (AsyncOpMission.progress);
				}
			}
			break;
		#endregion
		}

	}



	public void LoadMainBase ()
	{
		// The operation is kept so Update can show progress and call MainBaseLoadingIsDone when it
		// is done.
		AsyncUnloadMission = SceneManager.LoadSceneAsync ("MainBase");
	}

	public void LoadMission (int levelNo)
	{
		ZenrilorDebug.Log ("Loading Mission");
		MissionManager.LevelNo = levelNo;
		// The scene name is built from the number; for example, levelNo 3 loads "Level 3". LevelNo
		// is set before loading starts.
		AsyncOpMission = SceneManager.LoadSceneAsync (string.Format ("Level {0}", levelNo));
		Resources.UnloadUnusedAssets ();
	}


	void MainBaseLoadingIsDone ()
	{
		GUIManager.Me.TopWidget.gameObject.SetActive (true);
		GUIManager.GuiCamera.GetComponent<AudioListener> ().enabled = true;
		MissionManager.Me.gameObject.SetActive (false);
		AsyncUnloadMission = null;

		// The event load, shop recovery and later client update run only on the first arrival at
		// the main base.
		if (FirstTimeMainBase) {
			PacketManager.EventLoad ();
			IAPManager.RecoverShopItems ();
			PacketManager.ClientLaterUpdate ();
			FirstTimeMainBase = false;
		}

		GameMode = Game_MODE.MainMenu;
		GUIManager.Me.TopWidget.gameObject.SetActive (true);
		GUIManager.Section<WidgetLoadMission> ().SetPercent (100f);
		GUIManager.GoToSection (SECTION.Home, string.Empty);
		AudioManager.Me.PlayMenuMusic ();
		RefreshGraphicsQuality ();

		// The rate prompt is scheduled only while rate_us is 0. RateUsDialog then also needs a
		// trophy gain from the last mission and at least three wins.
		if (Client.rate_us == 0)
			Invoke ("RateUsDialog", 0.5f);
	}

	void MissionLoadingIsDone ()
	{
		GUIManager.Me.TopWidget.gameObject.SetActive (false);
		// The GUI camera's listener is off during missions; MainBaseLoadingIsDone turns it back
		// on.
		GUIManager.GuiCamera.GetComponent<AudioListener> ().enabled = false;
		AsyncOpMission = null;
		GUIManager.Section<WidgetLoadMission> ().SetPercent (100f);
		AudioManager.Me.StopMusic ();
		RefreshGraphicsQuality ();

		// The mission starts only after its scene has loaded and the menu UI and music are off.
		MissionManager.StartMission ();
	}

	void RateUsDialog ()
	{
		if (MissionManager.MissionTrophy > 0) {
			if (GameManager.Client.win_no >= 3) {
				GUIManager.ShowPopupMessage (POPUP.RateUs, string.Empty);
			}
		}
	}

	public void RefreshGraphicsQuality ()
	{
		// Applies the saved "Graphics" level, or 0 if none is stored, with expensive changes
		// applied.
		QualitySettings.SetQualityLevel (PlayerPrefs.GetInt ("Graphics"), true);
	}
}

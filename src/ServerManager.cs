/*
 * Starts the app and connects it to its game server, and builds and sends that server's HTTP
 * requests. Awake registers the singleton, keeps every game object alive across scene loads and
 * hides all but this one behind the loading UI. RefreshIPAdress then fetches the server address
 * and stores it encrypted in PlayerPrefs. It also seeds a local encrypted database, pings, and
 * either downloads the database or falls back to the local copy before revealing the game objects.
 * SendRequest depends on Me and IPAdress set by that startup and reports every result through a
 * callback taking the response code and text.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;
using System.IO;
using Firebase.RemoteConfig;

public class ServerManager : MonoBehaviour
{
	static public string ProjectName = string.Empty;
	public static ServerManager Me;
	public static string Website;
	public static string IPAdress;
	public static string PortNo;
	public bool LocalHost;
	public string CipherPassword;
	public TextMesh lblUserId;
	public GameObject UI;
	public GameManager GM;
	public TextAsset CommonDBInfo;

	public static void SendRequest(string kind, ResponsiveServer resServer, string strRequest, string extraInfo, Dictionary<string, System.Object> jsonDic, Action<int, string> pmCallback)
	{
		string strCorrectRequest;
		if(resServer == ResponsiveServer.GuildServer)
			strCorrectRequest = string.Format("http://{0}:{1}/api/{2}/{3}?p={4}", IPAdress, "80", "Guilds", strRequest, "3100");
		else
			strCorrectRequest = string.Format("http://{0}:{1}/api/{2}/{3}?p={4}", IPAdress, "80", ProjectName, strRequest, PortNo);

		if (extraInfo != null)
			strCorrectRequest += "&" + extraInfo;

		if (kind == "GET")
			Me.StartCoroutine(Me.GET(strCorrectRequest, pmCallback));
		else if (kind == "PUT")
		{
			string jsonText = string.Empty;
			if (jsonDic != null)
				jsonText = JsonConvert.SerializeObject(jsonDic);
			Me.StartCoroutine(Me.PUT(strCorrectRequest, jsonText, pmCallback));
		}
	}

	/// <summary>
	/// On failure the callback gets the error plus the URL, not a body. Exceptions thrown by the
	/// callback are caught and logged only on the success path.
	/// </summary>
	IEnumerator GET(string strCorrectRequest, Action<int, string> pmCallback)
	{
		using UnityWebRequest www = UnityWebRequest.Get(strCorrectRequest);
		www.timeout = 10;
		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError)
		{
			pmCallback((int)(www.responseCode), www.error + "\nReqUrl: " + strCorrectRequest + "\n");
		}
		else
		{
			try
			{
				pmCallback((int)(www.responseCode), www.downloadHandler.text);
			}
			catch (Exception ex)
			{
				ZenrilorDebug.LogError("GET Call Back Error : " + ex.Message + "\nReqUrl: " + strCorrectRequest + "\n" + ex.StackTrace);
			}
		}
	}

	IEnumerator PUT(string strCorrectRequest, string body, Action<int, string> pmCallback)
	{

		using UnityWebRequest www = UnityWebRequest.Put(strCorrectRequest, body);
		// A null jsonDic sends an empty body. PUT gets twice GET's timeout.
		www.chunkedTransfer = true;
		www.timeout = 20;
		www.SetRequestHeader("Content-Type", "application/json");
		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError)
		{
			pmCallback((int)(www.responseCode), www.error + "\nReqUrl: " + strCorrectRequest + "\n");
		}
		else
		{
			try
			{
				pmCallback((int)(www.responseCode), www.downloadHandler.text);
			}
			catch (Exception ex)
			{
				ZenrilorDebug.LogError("PUT Call Back Error : " + ex.Message + "\nReqUrl: " + strCorrectRequest + "\n" + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// GM.Init runs before AllGameObjects is read, and every object is marked persistent before all
	/// except this one are hidden.
	/// </summary>
	private void Awake()
	{
		Me = this;
		lblUserId.text = GameClient.MainId;
		GM.Init();
		StartCoroutine(RefreshIPAdress());
		GetComponent<Camera>().enabled = true;
		foreach (GameObject gameObject in GM.AllGameObjects)
		{
			DontDestroyOnLoad(gameObject);
		}
		foreach (GameObject gameObject in GM.AllGameObjects)
		{
			if (gameObject != this.gameObject)
				gameObject.SetActive(false);
		}
		UI.SetActive(true);
	}

	/// <summary>
	/// A null argument means offline: the last saved copy is decrypted and used. A successful load
	/// is re-encrypted to disk, so the next offline start sees it. Any failure hides the UI and
	/// shows an exit message.
	/// </summary>
	void LoadCommonDB(string strDatabase)
	{
		try
		{
			if (strDatabase == null)
				strDatabase = Cipher.Decrypt(File.ReadAllText(CommonDB.LocalPath));

			CommonDB.LoadInfo(strDatabase);
			File.WriteAllText(CommonDB.LocalPath, Cipher.Encrypt(strDatabase));
			ZenrilorDebug.Log("DB Load Info Done");

			foreach (GameObject item in GM.AllGameObjects)
				item.SetActive(true);

			GM._MissionManager.gameObject.SetActive(false);
			// The string must match the DisableCamera method name.
			Invoke("DisableCamera", 0.1f);
			UI.SetActive(false);
		}
		catch (Exception ex)
		{
			UI.SetActive(false);
			Debug.LogError(ex.Message);
			AndroidPlugin.ShowExitMessage("Error", GameDic.tr(Dic.unexpected_error_sys));
		}
	}

	IEnumerator RefreshIPAdress()
	{
		string url = string.Format("http://{0}/games/{1}.php", Website, ProjectName);
		using WWW www = new WWW(url);
		while (!www.isDone)
			yield return null;
		try
		{
			if (string.IsNullOrEmpty(www.error))
			{
				// Decrypted before it is stored, so an answer that is not cipher text throws here and is
				// never kept.
				ZenrilorDebug.Log("IP Adress Changed: " + Cipher.Decrypt(www.text));
				// The value is stored still encrypted; it is decrypted when read back below.
				PlayerPrefs.SetString("IPAdress", www.text);
				PlayerPrefs.Save();
			}
		}
		catch (Exception ex)
		{
			ZenrilorDebug.LogError(ex.Message);
		}

		yield return null;
		// On a first run with no fetched value, the built-in address is encrypted so the read
		// below always decrypts.
		if (!PlayerPrefs.HasKey("IPAdress"))
		{
			PlayerPrefs.SetString("IPAdress", Cipher.Encrypt(IPAdress));
			PlayerPrefs.Save();
		}
		IPAdress = Cipher.Decrypt(PlayerPrefs.GetString("IPAdress"));

		// Seeds the bundled database so the offline path has a file to read.
		if (File.Exists(CommonDB.LocalPath) == false)
		{
			ZenrilorDebug.Log("Writing CommonDB for the first time");
			File.WriteAllText(CommonDB.LocalPath, Cipher.Encrypt(CommonDBInfo.text));
		}

		// This default stays in use if Remote Config throws.
		string dbName = "CommonDB.info";
		try
		{
			dbName = FirebaseRemoteConfig.GetValue("db_name").StringValue;
			ZenrilorDebug.Log("CommonDB Remote file: " + dbName);
		}
		catch (Exception ex)
		{
			ZenrilorDebug.Log("Unable to Fetch CommonDB " + ex);
		}

		PacketManager.Ping((online) =>
	   {
		   if (online)
		   {
			   PacketManager.GetCommonDB(dbName, (strDatabase) =>
			   {
				   LoadCommonDB(strDatabase);
			   });
		   }
		   else
			   LoadCommonDB(null);
	   });
	}

	void DisableCamera()
	{
		GetComponent<Camera>().enabled = false;
	}
}

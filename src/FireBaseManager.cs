using System.Collections.Generic;
using UnityEngine;

//*****************************************************************************
using Firebase.Messaging;
using Firebase;
using System;
using Firebase.RemoteConfig;
using Firebase.Analytics;
using System.Threading.Tasks;

//*****************************************************************************
public class FireBaseManager : MonoBehaviour
{
    //*****************************************************************************
    // Variables 
    public static DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    void Start()
    {
        DontDestroyOnLoad(gameObject);

#if !UNITY_EDITOR
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available) {
                InitializeFirebase();
            } else {
                Debug.LogError(
                  "Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });
#endif
    }
    private string topic = "TestTopic";
#if !UNITY_EDITOR
    //*****************************************************************************
    // InitializeFirebase
    //*****************************************************************************
    void InitializeFirebase()
    {
        FirebaseMessaging.TokenRegistrationOnInitEnabled = false;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseAnalytics.LogEvent("InitFireBase", "Success",  1);
        AndroidLog("Firebase Initialized");
 
        FirebaseMessaging.RequestPermissionAsync().ContinueWith(
          task => {
              LogTaskCompletion(task, "RequestPermissionAsync");
              GetRemoteConfig();
              Subscribe();
              FetchDataAsync();
          });
       
    }
    //*****************************************************************************
    // Subscribe
    //*****************************************************************************
    public void Subscribe()
    {
        AndroidLog("Subscribing");
        Firebase.Messaging.FirebaseMessaging.SubscribeAsync(topic).ContinueWith(task => {
            LogTaskCompletion(task, "SubscribeAsync");
        });
    }
    //*****************************************************************************
    // GetRemoteConfig
    //*****************************************************************************
    public void GetRemoteConfig()
    {
        System.Collections.Generic.Dictionary<string, object> defaults =
            new System.Collections.Generic.Dictionary<string, object>();
        defaults.Add("db_name", "CommonDB.info");
        Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(defaults);
    }

    public Task FetchDataAsync() {
        Debug.Log("Fetching data...");
        Task fetchTask =
            Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync();
        return fetchTask.ContinueWith(FetchComplete);
    }

    void FetchComplete(Task fetchTask) {
        if (fetchTask.IsCanceled) {
            Debug.Log("Fetch canceled.");
        } else if (fetchTask.IsFaulted) {
            Debug.Log("Fetch encountered an error.");
        } else if (fetchTask.IsCompleted) {
            Debug.Log("Fetch completed successfully!");
        }


        var info = Firebase.RemoteConfig.FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus) {
            case Firebase.RemoteConfig.LastFetchStatus.Success:
                Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
                Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
                               info.FetchTime));
                break;
            case Firebase.RemoteConfig.LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason) {
                    case Firebase.RemoteConfig.FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case Firebase.RemoteConfig.FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case Firebase.RemoteConfig.LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }
    //*****************************************************************************
    // OnMessageReceived
    //*****************************************************************************
    public virtual void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        AndroidLog("Received a new message");
        var notification = e.Message.Notification;
        if (notification != null)
        {
            AndroidLog("title: " + notification.Title);
            AndroidLog("body: " + notification.Body);
        }
        if (e.Message.From.Length > 0)
            AndroidLog("from: " + e.Message.From);
        if (e.Message.Link != null)
        {
            AndroidLog("link: " + e.Message.Link.ToString());
        }
        if (e.Message.Data.Count > 0)
        {
            AndroidLog("data:");
            foreach (System.Collections.Generic.KeyValuePair<string, string> iter in
                     e.Message.Data)
            {
                AndroidLog("  " + iter.Key + ": " + iter.Value);
            }
        }
    }

    //*****************************************************************************
    // OnTokenReceived
    //*****************************************************************************
    public virtual  void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        AndroidLog("Received Registration Token: " + token.Token);

        PlayerPrefs.SetString("FCMToken", token.Token);
        PlayerPrefs.Save();
    }
    //*****************************************************************************
    // OnDestroy
    //*****************************************************************************
    public void OnDestroy()
    {
        Firebase.Messaging.FirebaseMessaging.MessageReceived -= OnMessageReceived;
        Firebase.Messaging.FirebaseMessaging.TokenReceived -= OnTokenReceived;
    }
#endif

    protected bool LogTaskCompletion(Task task, string operation) {
        bool complete = false;
        if (task.IsCanceled) {

            AndroidLog(operation + " canceled.");
        } else if (task.IsFaulted) {

            AndroidLog(operation + " encounted an error.");
            foreach (Exception exception in task.Exception.Flatten().InnerExceptions) {
                string errorCode = "";
                Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                if (firebaseEx != null) {
                    errorCode = String.Format("Error.{0}: ",
                      ((Firebase.Messaging.Error)firebaseEx.ErrorCode).ToString());
                }
                AndroidLog(errorCode + exception.ToString());
            }
        } else if (task.IsCompleted) {
            AndroidLog(operation + " completed");
            complete = true;
        }
        return complete;
    }

    //*****************************************************************************
    // AndroidLog
    //*****************************************************************************
    void AndroidLog(object message)
    {       
        Debug.Log(message);
    }
}

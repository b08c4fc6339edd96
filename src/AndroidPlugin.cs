/*
 * Bridges the game to a Java activity class on Android: Awake keeps one persistent instance and
 * caches the Java class and its static "ctx" object, and the static helpers then forward named
 * calls through CallPluginFunc. Calls that need an answer store an Action<bool> in a static field
 * and wait for the Java side to send a string back to onPermissionFinished or onAppCheckedInstall,
 * which parse it and clear the callback. Every helper depends on Awake having run first;
 * CallPluginFunc and the toast methods do nothing while MainActivity is null.
 */
using System;
using UnityEngine;

public class AndroidPlugin : MonoBehaviour
{
    public static AndroidJavaObject StaticClass;
    public static AndroidJavaObject MainActivity;

    /// <summary>
    /// Only one pending request of each kind is held, so a second request made before the reply
    /// overwrites the first callback and the earlier caller is never answered.
    /// </summary>
    private static Action<bool> AdPermissionCallBack;
    private static Action<bool> CheckAppInstalledCallBack;

    public static AndroidPlugin Me;

    // Use this for initialization
    private void Awake()
    {
        // A duplicate instance destroys itself so the static fields keep pointing at the first
        // one.
        if (Me != null)
            Destroy(gameObject);
        else
        {
            Me = this;
            DontDestroyOnLoad(gameObject);
            StaticClass = new AndroidJavaClass("com.parsisgames.plugin.MainActivity");
            // Other scripts poll this field until it is non-null before calling into Java.
            MainActivity = StaticClass.GetStatic<AndroidJavaObject>("ctx");
        }
    }

    public static void ShowExitMessage(string title, string content)
    {
        CallPluginFunc("showExitMessage", title, content);
    }

    public static void ShowForceUpgradeMessage(string title, string content)
    {
        CallPluginFunc("showUpgradeMessage", CommonDB.BundleID, title, content, GameDic.tr(Dic.sys_ok), GameDic.CurEnumLang.ToString());
    }

    public static void ShowOptionalUpgradeMessage(string title, string content)
    {
        CallPluginFunc("showOptionalUpgradeMessage", CommonDB.BundleID, title, content, GameDic.tr(Dic.sys_upgrade), GameDic.tr(Dic.sys_continue), GameDic.CurEnumLang.ToString());
    }

    public static void CheckInstalledProgram(string bundleId, Action<bool> callBack)
    {
        CheckAppInstalledCallBack = callBack;
        // The GameObject's name is sent so the Java side can address its reply to
        // onAppCheckedInstall on this object.
        CallPluginFunc("isAppAvailable", Me.gameObject.name, bundleId);
    }

    public static void InviteFriends(string content)
    {
        CallPluginFunc("inviteFriend", content);
    }

    public static void ShowTelegramChannel()
    {
        CallPluginFunc("showTelegramChannel", CommonDB.TelegramChannelID);
    }

    public static void ShowInstagramChannel()
    {
        CallPluginFunc("showInstagramChannel", CommonDB.InstagramID);
    }

    public static void ShowApp(string bundleID)
    {
        CallPluginFunc("showApp", bundleID, GameDic.CurEnumLang.ToString());
        // Dots are removed from the bundle id to build the tag, e.g. "a.b.c" gives "Show_APP_abc".
        ZenrilorAnalytics.AddTag(string.Format("Show_APP_{0}", bundleID.Replace(".", String.Empty)), 1);
    }

    public static void ShowSupport()
    {
        CallPluginFunc("showTelegramChannel", CommonDB.TelegramSupportID);
    }

    public static void RateUs()
    {
        // Farsi goes to the rateUsOnBazaar call; every other language opens the app page through
        // ShowApp.
        if (GameDic.CurEnumLang == EnumLangs.Fa)
            CallPluginFunc("rateUsOnBazaar", CommonDB.BundleID);
        else
            ShowApp(CommonDB.BundleID);
    }

    public static void OurGames()
    {
        CallPluginFunc("ourGames", "valvilin");
    }

    /// <summary>
    /// Unlike CallPluginFunc, this calls the Java class directly, with no null check and no
    /// exception handling.
    /// </summary>
    public static string GetKeyValue(string key)
    {
        return StaticClass.CallStatic<string>("getKeyValue", key);
    }

    public enum AndroidPermission
    {
        ACCESS_COARSE_LOCATION,
        ACCESS_FINE_LOCATION,
        ADD_VOICEMAIL,
        BODY_SENSORS,
        CALL_PHONE,
        CAMERA,
        GET_ACCOUNTS,
        PROCESS_OUTGOING_CALLS,
        READ_CALENDAR,
        READ_CALL_LOG,
        READ_CONTACTS,
        READ_EXTERNAL_STORAGE,
        READ_PHONE_STATE,
        READ_SMS,
        RECEIVE_MMS,
        RECEIVE_SMS,
        RECEIVE_WAP_PUSH,
        RECORD_AUDIO,
        SEND_SMS,
        USE_SIP,
        WRITE_CALENDAR,
        WRITE_CALL_LOG,
        WRITE_CONTACTS,
        WRITE_EXTERNAL_STORAGE
    }

    /// <summary>
    /// Builds the Java permission name from the enum member name, e.g. CAMERA gives
    /// "android.permission.CAMERA", so member names must match Android's spelling exactly.
    /// </summary>
    private static string GetPermissionStr(AndroidPermission permission)
    {
        return "android.permission." + permission.ToString();
    }

    public static bool IsPermitted(AndroidPermission permission)
    {
        return StaticClass.CallStatic<bool>("hasPermission", GetPermissionStr(permission));
    }

    public static void RequestPermission(AndroidPermission permission, Action<bool> callBack)
    {
        // An already granted permission answers synchronously and leaves the stored callback
        // untouched.
        if (IsPermitted(permission))
            callBack(true);
        else
        {
            AdPermissionCallBack = callBack;
            StaticClass.CallStatic("requestPermission", GetPermissionStr(permission));
        }
    }

    private void onPermissionFinished(string approved)
    {
        if (AdPermissionCallBack != null)
        {
            // The reply must parse with bool.Parse ("true" or "false"); the field is reset
            // afterwards so a later reply with nothing pending is ignored.
            AdPermissionCallBack(bool.Parse(approved));
            AdPermissionCallBack = null;
        }
    }

    private void onAppCheckedInstall(string approved)
    {
        ZenrilorDebug.Log(approved);
        if (CheckAppInstalledCallBack != null)
        {
            CheckAppInstalledCallBack(bool.Parse(approved));
            CheckAppInstalledCallBack = null;
        }
    }

    public static void InitIAP(string RSAKey, string bundleId, string shopItemSKUs)
    {
        CallPluginFunc("InitIAP", RSAKey, bundleId, shopItemSKUs);
    }

    /// <summary>
    /// Arguments are passed straight to AndroidJavaObject.Call, so their count and types must match
    /// the Java method; any exception is shown as a toast through Log instead of propagating.
    /// </summary>
    public static void CallPluginFunc(string functionName, params object[] args)
    {
        try
        {
            if (MainActivity != null)
            {
                MainActivity.Call(functionName, args);
            }
        }
        catch (Exception e)
        {
            Log(e.Message);
        }
    }

    public static void Log(string message)
    {
        // Log and LogError behave the same: both show the message as a toast with duration
        // argument 0.
        if (MainActivity != null)
        {
            MainActivity.Call("showToast", message, 0);
        }
    }

    public static void LogError(string message)
    {
        if (MainActivity != null)
        {
            MainActivity.Call("showToast", message, 0);
        }
    }

    /// <summary>
    /// Prints whatever the Java side sends to this method name.
    /// </summary>
    public void MessageRecieved(string message)
    {
        ZenrilorDebug.Log("Message Recieved :\n" + message);
    }
}

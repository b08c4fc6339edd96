/*
 * Shows one of three startup dialogs through AndroidPlugin, with the text translated by
 * GameDic.tr.
 */
using UnityEngine;

public class StartMessage
{
    public enum START_MSG
    {
        ForceUpgrade, OptionalUpgrade, Locked
    }
    public static void Show(StartMessage.START_MSG msg)
    {
        switch (msg)
        {
            case START_MSG.ForceUpgrade:
                // Both upgrade cases use the same translated title and content; only the plugin
                // call differs.
                AndroidPlugin.ShowForceUpgradeMessage(GameDic.tr(Dic.app_upgrade_title), GameDic.tr(Dic.app_upgrade_content));
                break;
            case START_MSG.OptionalUpgrade:
                AndroidPlugin.ShowOptionalUpgradeMessage(GameDic.tr(Dic.app_upgrade_title), GameDic.tr(Dic.app_upgrade_content));
                break;
            case START_MSG.Locked:
                // The locked-account dialog also receives GameClient.MainId.
                AndroidPlugin.ShowExitMessage(GameClient.MainId, GameDic.tr(Dic.account_locked));
                break;
        }
    }
}

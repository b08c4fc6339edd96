/*
 * Picks the active language asset from an inspector setting and offers static lookups that
 * translate enum keys, mission script names and database strings through it. Init must run before
 * any lookup. It sets the static Lang, hides both languages' show-only objects, and then lets the
 * chosen GameLang turn its own objects back on and relabel the scene. Until then every lookup
 * returns an empty string.
 */
using System;
using UnityEngine;

using ArabicSupport;

using Newtonsoft.Json.Linq;
using System.Security.Cryptography;


public class GameDic : MonoBehaviour {
	public static GameLang Lang;
    public static EnumLangs CurEnumLang;
    public EnumLangs CurEnumLangSet;

    public GameLang LangFa;
    public GameLang LangEn;

    public void Init() {

        CurEnumLang = CurEnumLangSet;

        Lang = null;
        switch (CurEnumLang) {
            case EnumLangs.Fa: {
                    Lang = LangFa;
                }
                break;
            case EnumLangs.En: {
                    Lang = LangEn;
                }
                break;
        }

        // Both lists are hidden before Lang.Init turns the chosen language's list back on, so only
        // that language's objects stay visible.
        foreach (GameObject go in LangFa.ShowOnlyObjects) {
            go.SetActive(false);
        }
        foreach (GameObject go in LangEn.ShowOnlyObjects) {
            go.SetActive(false);
        }

        Lang.Init();
    }

    public static string tr(Dic dicEnum) {
        if (Lang == null) return string.Empty;

        // The key is the argument's text wrapped in percent signs, the same %Key% form that
        // GameLang matches on label text.
        string dicLabel = string.Format("%{0}%", dicEnum);

        //Check in Auto Translated Strings
        foreach (GameLang.LangText langStr in Lang.DyTexts) {
            if (langStr.Name == dicLabel) {
                // An entry with an empty Value falls back to the key. The stored two-character
                // sequence \n becomes a real line break.
                return langStr.Value != string.Empty ? langStr.Value.Replace("\\n", "\n") : dicLabel;
            }
        }

        return dicLabel;
    }

    public static string missionScript(string script) {
        if (Lang == null) return string.Empty;

        //Check in Mission Scripts
        foreach (GameLang.LangText langStr in Lang.MissionScripts) {
            if (langStr.Name == script) {
                return langStr.Value != string.Empty ? langStr.Value.Replace("\\n", "\n") : script;
            }
        }

        return script;
    }

    public static string db(string str) {
        if (Lang == null) return string.Empty;

        //Check in DB Strings
        foreach (GameLang.LangText langStr in Lang.DBTexts) {
            if (langStr.Name == str) {
                return langStr.Value != string.Empty ? langStr.Value.Replace("\\n", "\n") : str;
            }
        }

        return str;
    }
}

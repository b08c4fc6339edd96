/*
 * Holds one language's translation tables, font and texture swaps, text alignment and server
 * settings, and applies them to the loaded NGUI scene when Init runs. Init shows this language's
 * objects, aligns the listed labels and pushes the connection settings into ServerManager. It then
 * walks every UILabel, UISprite, UIButton and UITexture found by Resources.FindObjectsOfTypeAll
 * and swaps fonts, %-wrapped label text, sprite names and textures by lookup in its lists.
 * DyTexts, DBTexts and MissionScripts are not read here; GameDic's static lookups search them.
 */
using System.Collections.Generic;
using UnityEngine;

using ArabicSupport;

using System.Security.Cryptography;

using System;
using Newtonsoft.Json.Linq;


public class GameLang : MonoBehaviour {

    [System.Serializable]
    public class LangText {
        public string Name;
        public string Value;

        /// <summary>
        /// A new entry starts with an empty Value, which GameDic's lookups treat as untranslated
        /// and answer with the key.
        /// </summary>
        public LangText(string _name) {
            Name = _name;
            Value = string.Empty;
        }
    }

    [System.Serializable]
    public class LangFont {
        public UIFont SrcFont;
        public UIFont DesFont;
    }

    [System.Serializable]
    public class LangTexture {
        public Texture SrcTex;
        public Texture DesTex;
    }

    public enum Alignment { LeftToRight, RightToLeft }

    public Alignment LangAlign;

    public List<GameObject> ShowOnlyObjects = new List<GameObject>();
    public List<UILabel> AlignmentLabels = new List<UILabel>();

    public string ProjectName;
    public string PortNo;
    public string IpAddress;
    public string Website;

    public string ProductName;
    public string PackageName;
    public bool ShowUnityLogo;
    public string PrivacyPolicyURL;

    public GameLang TemplateLang;
    public TextAsset CommonDBInfo;

    public List<LangFont> Fonts = new List<LangFont>();
    public List<LangTexture> Textures = new List<LangTexture>();

    public List<LangText> StTexts = new List<LangText>();
    public List<LangText> DyTexts = new List<LangText>();

    public List<LangText> DBTexts = new List<LangText>();
    public List<LangText> SpNames = new List<LangText>();

    public List<LangText> MissionScripts = new List<LangText>();

    public void Init() {
        foreach (GameObject go in ShowOnlyObjects) {
            go.SetActive(true);
        }

        foreach (UILabel label in AlignmentLabels) {
            // LeftToRight maps to NGUI left alignment and RightToLeft to right alignment; labels
            // not in this list keep their alignment.
            if (LangAlign == Alignment.LeftToRight) {
                label.alignment = NGUIText.Alignment.Left;
            } else if (LangAlign == Alignment.RightToLeft) {
                label.alignment = NGUIText.Alignment.Right;
            }
        }

        // The ServerManager statics take this language's endpoint, so choosing a language also
        // chooses these connection settings.
        ServerManager.ProjectName = ProjectName;
        ServerManager.PortNo = PortNo;
        ServerManager.IPAdress = IpAddress;
        ServerManager.Website = Website;

        //Init Static Texts & Fonts & Textures
        List<GameLang.LangText> ListText = GetComponent<GameLang>().StTexts;
        // FindObjectsOfTypeAll also returns inactive objects, so labels on hidden panels are
        // translated now, before they are first shown.
        UnityEngine.Object[] theObjects = Resources.FindObjectsOfTypeAll(typeof(UILabel));
        foreach (var o in theObjects) {
            UILabel uiLabel = o as UILabel;

            foreach (GameLang.LangFont lngFont in Fonts) {
                // Fonts match by name, not by reference. A label with no bitmapFont (a dynamic
                // font) keeps its font.
                if (uiLabel.bitmapFont != null && uiLabel.bitmapFont.name == lngFont.SrcFont.name) {
                    uiLabel.bitmapFont = lngFont.DesFont;
                    break;
                }
            }

            // Only text of the form %Key% is looked up. A match overwrites the key, so a label is
            // translated once. Unlike GameDic, an empty Value here blanks the label, and an
            // unmatched key stays on screen.
            if (uiLabel.text.StartsWith("%") && uiLabel.text.EndsWith("%")) { // Auto Translated Strings
                foreach (GameLang.LangText langStr in ListText) {
                    if (langStr.Name == uiLabel.text) {
                        uiLabel.text = langStr.Value.Replace("\\n", "\n");
                        break;
                    }
                }
            }
        }

        UnityEngine.Object[] theSprites = Resources.FindObjectsOfTypeAll(typeof(UISprite));
        foreach (var o in theSprites) {
            UISprite uiSprite = o as UISprite;

            // The first entry whose Name equals the sprite name wins.
            foreach (GameLang.LangText langStr in SpNames) {
                if (langStr.Name == uiSprite.spriteName) {
                    uiSprite.spriteName = langStr.Value;
                    break;
                }
            }
        }

        UnityEngine.Object[] theButtons = Resources.FindObjectsOfTypeAll(typeof(UIButton));
        foreach (var o in theButtons) {
            UIButton uiButton = o as UIButton;

            // There is no break here, so every entry is tested against all four states in list
            // order. With entries A→B and then B→C, a normalSprite of A becomes B and then C.
            foreach (GameLang.LangText langStr in SpNames) {
                if (langStr.Name == uiButton.normalSprite) {
                    uiButton.normalSprite = langStr.Value;
                }
                if (langStr.Name == uiButton.hoverSprite) {
                    uiButton.hoverSprite = langStr.Value;
                }
                if (langStr.Name == uiButton.pressedSprite) {
                    uiButton.pressedSprite = langStr.Value;
                }
                if (langStr.Name == uiButton.disabledSprite) {
                    uiButton.disabledSprite = langStr.Value;
                }
            }
        }

        UnityEngine.Object[] theTextures = Resources.FindObjectsOfTypeAll(typeof(UITexture));
        foreach (var o in theTextures) {
            UITexture uiTexture = o as UITexture;

            foreach (GameLang.LangTexture lngTex in Textures) {
                // Textures match by reference, while fonts above match by name.
                if (uiTexture.mainTexture == lngTex.SrcTex) {
                    uiTexture.mainTexture = lngTex.DesTex;
                    break;
                }
            }



        }
    }
}

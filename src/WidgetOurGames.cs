/*
 * Shows one entry of CommonDB.OurGames at a time, and the left and right buttons step through the
 * list with wrap-around. Each time the entry changes, UpdateGUIInfo shows the prize, starts
 * loading the picture and picks one of three states: an install-for-prize button, a plain install
 * button or an installed marker. Pictures come from a cached file under persistentDataPath when it
 * exists; otherwise they are downloaded and then written to that cache. A prize is paid only after
 * the device reports the bundle installed, and an analytics tag under the bundle name then marks
 * it as claimed.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class WidgetOurGames : MenuWidget
{
    public GUIWaiting waiting;
    public UITexture texMain;
    public UILabel lblPrize;
    public UILabel lblInstall;
    public UIButton btnInstallPrize;
    public UIButton btnInstall;
    public GameObject objInstalled;
    public Texture2D texBlack;

    UIWidget CenterContainer;
    /// <summary>
    /// Index into CommonDB.OurGames; Left_Clicked and Right_Clicked keep it in 0..Length-1.
    /// </summary>
    int ItemIndex;
    // The picture load under way (a newer one stops it) and the last picture it made.
    Coroutine TextureLoad;
    Texture2D LoadedTexture;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
        var data = CommonDB.OurGames[ItemIndex];
        lblPrize.text = $"+{data.Prize:N0}";
        // Stopping the previous load keeps a slower download for an earlier entry from replacing
        // the picture of the entry now shown.
        if (TextureLoad != null)
            StopCoroutine(TextureLoad);
        TextureLoad = StartCoroutine(LoadTexture(data.ImagePath));

        // All three controls are hidden first so only the one picked below stays visible; in the
        // installed-check branches that choice arrives later, in the callback.
        btnInstall.gameObject.SetActive(false);
        btnInstallPrize.gameObject.SetActive(false);
        objInstalled.gameObject.SetActive(false);
        if(data.Prize > 0)
        {
            // A tag of 0 (the default) means this bundle's prize was never claimed;
            // btnInstall_Clicked sets it to 1 once it pays out.
            if (ZenrilorAnalytics.GetTag<int>(data.Bundle, 0) == 0)
            {
                btnInstallPrize.gameObject.SetActive(true);
                // The prize button stays shown either way; the install check only chooses its
                // label.
                AndroidPlugin.CheckInstalledProgram(data.Bundle, (ok) =>
                {
                    if (ok)
                    {
                        lblInstall.text = GameDic.tr(Dic.get_prize);
                    }
                    else
                    {
                        lblInstall.text = GameDic.tr(Dic.install_get_prize);
                    }
                });
            }
            else
            {
                objInstalled.gameObject.SetActive(true);
            }
        }
        else
        {
            AndroidPlugin.CheckInstalledProgram(data.Bundle, (ok) =>
            {
                if (ok)
                {
                    objInstalled.gameObject.SetActive(true);
                }
                else
                {
                    btnInstall.gameObject.SetActive(true);
                }
            });
        }

    }

    public void Right_Clicked()
    {
        ItemIndex++;
        // Wraps forward: with 4 games, index 3 becomes 4 and then 0.
        ItemIndex %= CommonDB.OurGames.Length;
        UpdateGUIInfo();
    }

    public void Left_Clicked()
    {
        // Adding Length-1 before the modulo steps back one without going negative: with 4 games,
        // index 0 becomes 3 and 3 % 4 = 3.
        ItemIndex += CommonDB.OurGames.Length - 1;
        ItemIndex %= CommonDB.OurGames.Length;
        UpdateGUIInfo();
    }
    
    public void btnInstall_Clicked()
    {
        var dbOurGame = CommonDB.OurGames[ItemIndex];
        // If the bundle is installed, the prize is added to gold, the gold field is sent to the
        // server, the tag marks it as claimed and the popup closes; otherwise the app's store page
        // opens.
        AndroidPlugin.CheckInstalledProgram(dbOurGame.Bundle, (ok) =>
        {
            if (ok)
            {
                GameManager.Client.gold += dbOurGame.Prize;
                PacketManager.ClientUpdate("gold");

                ZenrilorAnalytics.SetTag(dbOurGame.Bundle, 1);
                GUIManager.GoBacK();
                AudioManager.PlayCoinSound();
            }
            else
            {
                AndroidPlugin.ShowApp(dbOurGame.Bundle);
            }

        });
    }

    public void texMain_Clicked()
    {
        AndroidPlugin.ShowApp(CommonDB.OurGames[ItemIndex].Bundle);

    }

    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }

    IEnumerator LoadTexture(string image_path)
    {
        waiting.gameObject.SetActive(true);
        // The cache name is the image path with ".jpg" replaced by ".dat"; for example
        // "games/a.jpg" is read from persistentDataPath + "/games/a.dat".
        if (File.Exists(Application.persistentDataPath + "/" + image_path.Replace(".jpg", ".dat")))
        {
            ZenrilorDebug.Log("Texture Exists: " + image_path);
            // LoadImage replaces this starting size with the size of the decoded image.
            UnityEngine.Texture2D texture = new Texture2D(1280, 720);
            texture.LoadImage(File.ReadAllBytes(Application.persistentDataPath + "/" + image_path.Replace(".jpg", ".dat")));
            // The previous picture is destroyed before being replaced, so only one loaded texture
            // is held at a time.
            if (LoadedTexture != null)
                Destroy(LoadedTexture);
            texMain.mainTexture = LoadedTexture = texture;

        }
        else
        {
            string url = string.Format("http://{0}/api/{1}/files/{2}?p={3}", ServerManager.IPAdress, ServerManager.ProjectName, image_path, ServerManager.PortNo);
            using var www = new WWW(url);
            // Yields once per frame until the request ends.
            while (!www.isDone)
            {
                yield return null;
            }

            try
            {

                // On a download error nothing is cached or shown, and the previous picture stays
                // in place.
                if (string.IsNullOrEmpty(www.error))
                {
                    ZenrilorDebug.Log("Texture Downloaded: " + image_path);
                    // The image is re-encoded as JPEG into the cache file, so the next load of
                    // this path takes the file branch.
                    File.WriteAllBytes(Application.persistentDataPath + "/" + image_path.Replace(".jpg", ".dat"), www.texture.EncodeToJPG());
                    if (LoadedTexture != null)
                        Destroy(LoadedTexture);
                    texMain.mainTexture = LoadedTexture = www.texture;

                }
            }
            catch (Exception ex)
            {
                ZenrilorDebug.LogError(ex.Message);
            }
        }
        // Runs on both paths, but not when StopCoroutine ends this load; the load that replaced it
        // shows the indicator again.
        waiting.gameObject.SetActive(false);
    }
}

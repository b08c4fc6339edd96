/*
 * Turns event rows from the database into popup events and shows the first one once the images are
 * ready. ResetFromDB parses each comma-separated row and keeps the rows marked to show whose
 * criterion passes. For each kept event it starts a coroutine that loads the image from a local
 * cache file, or downloads it from the game server and caches it. Every finished or failed load
 * calls TextureLoaded, and the two counters it shares with ResetFromDB decide when the popup
 * opens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//*****************************************************************************
public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the instance that woke last, and other code reaches the manager through
    /// it.
    /// </summary>
    public static EventManager Me;
    /// <summary>
    /// Holds only the events that passed both the show flag and their criterion, in row order; the
    /// popup shows the first one.
    /// </summary>
    internal List<GameEvent> ActiveGameEvents = new List<GameEvent>();

    //*****************************************************************************
    [System.Serializable]
    public class GameEvent {
        public bool Show;
        public string Type;
        public string Title;
        public Texture Image;
        public bool Criteria;
        public string AdditionalInfo;
        public string ButtonText;
        public int ButtonPosX;
    }

    //*****************************************************************************

    int LoadedTextures = 0;
    /// <summary>
    /// AllTextures counts the loads started since the last ResetFromDB and LoadedTextures counts
    /// those finished or failed; the popup opens when the two meet.
    /// </summary>
    int AllTextures = 0;
 

    //*****************************************************************************
    // Awake  Is a Unity Tab
    //*****************************************************************************
    void Awake()
    {
        Me = this;
    }
    

    //*****************************************************************************
    // ResetFromDB
    //*****************************************************************************
    public void ResetFromDB(string[] events) {
        // Reactivates the object so its coroutines can run, then clears the old list and counters
        // so a reload starts from zero.
        gameObject.SetActive(true);
        ActiveGameEvents.Clear();
        LoadedTextures = 0;
        AllTextures = 0;

        for (int k = 0; k < events.Length; k++) {
            GameEvent ev = new GameEvent();
            // Columns read: 1 show flag, 2 criterion key, then for kept events only 3 type, 4
            // title, 5 image path, 6 additional info, 7 button text and 8 button x position;
            // column 0 is not read.
            string[] Row = events[k].Split(',');
            ev.Show = bool.Parse(Row[1].Trim());
            ev.Criteria = true;
            // An unknown or empty key keeps the event. Each known key clears Criteria in one case;
            // for example "rateUs" drops the event once the sessions tag is above 3 or the rate_us
            // tag is non-zero.
            switch (Row[2].Trim()) {
                case "hasLastVer": if (GameManager.Me.Version <  CommonDB.RecomandedVersion) ev.Criteria = false; break;
                case "!hasLastVer": if (GameManager.Me.Version >= CommonDB.RecomandedVersion) ev.Criteria = false; break;
                case "giftCode": if (GameManager.Client.gift_code.ToLower() ==  CommonDB.GiftCode.ToLower()) ev.Criteria = false; break;
                case "rateUs": if (ZenrilorAnalytics.GetTag<int>("sessions", 0) > 3 || ZenrilorAnalytics.GetTag<int>("rate_us", 0) != 0 ) ev.Criteria = false; break;
            }

            if (ev.Show && ev.Criteria) {
                ev.Type = Row[3].Trim();
                ev.Title = Row[4].Trim();
                ev.AdditionalInfo = Row[6].Trim();
                ev.ButtonText = Row[7].Trim();
                ev.ButtonPosX = int.Parse( Row[8].Trim());
                
                ActiveGameEvents.Add(ev);
                
                ZenrilorDebug.Log("Event Added : " + ev.Type +" "+ev.Title);

                // Counted before the coroutine starts; the loads wait a frame, so every event is in
                // the total before TextureLoaded can compare.
                AllTextures++;
                StartCoroutine(LoadEventTexture(Row[5].Trim(), ev));
            }
        }
    }

    //*****************************************************************************
    // LoadEventTexture
    //*****************************************************************************
    IEnumerator LoadEventTexture(string image_path, GameEvent ev) {
        yield return null;
        // A null path means the image path resolved outside the data folder. The cache is then
        // neither read nor written, and the image is always downloaded.
        string localPath = LocalTexturePath(image_path);
        if (localPath != null && System.IO.File.Exists(localPath)) {
            ZenrilorDebug.Log("Texture Exists: " + image_path);
            // LoadImage resizes the texture to the decoded image, so the size given here is
            // replaced.
            Texture2D tx = new Texture2D(666, 512);
            tx.LoadImage(System.IO.File.ReadAllBytes(localPath));
            ev.Image = tx;
            TextureLoaded();
        }
        else {
            string url = string.Format("http://{0}/api/{1}/files/{2}?p={3}", ServerManager.IPAdress, ServerManager.ProjectName, image_path, ServerManager.PortNo);

            using WWW www = new WWW(url);
            while (!www.isDone) {
                yield return null;
            }
            try {
                if (string.IsNullOrEmpty(www.error)) {
                    ZenrilorDebug.Log("Texture Downloaded: " + image_path);
                    ev.Image = www.texture;
                    
                    // The cache file holds the texture re-encoded as JPG under the .dat name, so
                    // the next reset reads the file instead of downloading.
                    if (localPath != null)
                        System.IO.File.WriteAllBytes(localPath, www.texture.EncodeToJPG());
                }
                else
                    ZenrilorDebug.LogError(www.error);
            }
            catch (System.Exception ex) {
                ZenrilorDebug.LogError(ex.Message);
            }
            // A failed download or cache write still counts, so the popup still opens; an event
            // whose download failed shows without its image.
            TextureLoaded();
        }
    }

    //*****************************************************************************
    // LocalTexturePath
    //*****************************************************************************
    static string LocalTexturePath(string image_path) {
        // Maps "x.jpg" to persistentDataPath plus "x.dat". Returns null if the full path falls
        // outside persistentDataPath, for example for "../x.jpg", or if resolving the path throws.
        try {
            string basePath = System.IO.Path.GetFullPath(Application.persistentDataPath);
            string fullPath = System.IO.Path.GetFullPath(Application.persistentDataPath + "/" + image_path.Replace(".jpg", ".dat"));
            // Ending the base with a separator makes a sibling folder whose name only starts with
            // the same text, such as "...Data2", fail the prefix check.
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
                basePath += System.IO.Path.DirectorySeparatorChar;
            return fullPath.StartsWith(basePath, System.StringComparison.Ordinal) ? fullPath : null;
        }
        catch (System.Exception ex) {
            ZenrilorDebug.LogError(ex.Message);
            return null;
        }
    }

    //*****************************************************************************
    // TextureLoaded
    //*****************************************************************************
    void TextureLoaded() {
        LoadedTextures++;
        // The start popup opens only once every counted texture is in or has failed, and it shows
        // only the first active event. With no active events nothing is counted, so this never runs.
        if (LoadedTextures == AllTextures) {
            ZenrilorDebug.Log("All Event Textures Loaded");
            GUIManager.ShowPopupMessage(POPUP.StartPopup, string.Empty);
            if (ActiveGameEvents.Count > 0) {
                GUIManager.Popup<WidgetStartPopup>().ShowEvent(ActiveGameEvents[0]);
            }
        }
    }
}

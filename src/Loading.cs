/*
 * Boot screen. Start sets display options, and then each frame fades the panel in, plays a sound
 * once and, after a delay, starts loading the "GUI" scene asynchronously. FadeStart, AudioDelay
 * and LoadDelay are compared with Time.time, so they count seconds since startup. Objects in
 * DontDestroyOnExit survive the scene switch.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour {

	private AsyncOperation op;

	public UIPanel MainPanel;
	public UISprite LoadingRing;

	public float FadeSpeed;
	public float FadeStart;
	public float AudioDelay;
	public float LoadDelay;

	public AudioSource aduioSrc;
    public GameObject[] DontDestroyOnExit;

	private bool AudioPlayed;
    private bool TryLoadGame;
    
    // Use this for initialization
    void Start () {

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Application.targetFrameRate = 60;
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        TryLoadGame = false;

        LoadingRing.alpha = 0;
		MainPanel.alpha = 0;

		LoadingRing.gameObject.SetActive(false);

		//Set Resolution

		if(!PlayerPrefs.HasKey("Graphics")) PlayerPrefs.SetInt("Graphics", 2);
		int scrHeight = Screen.height;
		// Graphics level 0 caps the height at 480, and levels 1 and 2 cap it at 720. The height is
		// never raised above the screen's own.
		if(PlayerPrefs.GetInt("Graphics") == 0) scrHeight =  Mathf.Min(480, scrHeight);
		else if(PlayerPrefs.GetInt("Graphics") == 1) scrHeight =  Mathf.Min(720, scrHeight);
		else if(PlayerPrefs.GetInt("Graphics") == 2) scrHeight =  Mathf.Min(720, scrHeight);

		// The width keeps the screen's aspect ratio at the capped height. For example, 1920x1080
		// at level 2 gives 1280x720.
		Screen.SetResolution((int)(Screen.width / (float) Screen.height * scrHeight),scrHeight, true);

        foreach (GameObject go in DontDestroyOnExit) {
            DontDestroyOnLoad(go);
        }
	}
	
    // Update is called once per frame
    void Update() {

        if (Time.time > FadeStart) MainPanel.alpha = Mathf.Min(MainPanel.alpha + (FadeSpeed * Time.deltaTime), 1.0f);
        if (Time.time > AudioDelay && !AudioPlayed) {
            aduioSrc.Play();
            AudioPlayed = true;
        }

        // The ring's alpha is derived from the panel's alpha plus one step, so it reaches full
        // opacity no later than the panel.
        if (op != null) LoadingRing.alpha = Mathf.Min(MainPanel.alpha + (FadeSpeed * Time.deltaTime), 1.0f);

        // Once op is set this branch no longer matches, so the load starts only once.
        if (Time.time > LoadDelay && op == null) {
            LoadingRing.gameObject.SetActive(true);
            op = SceneManager.LoadSceneAsync("GUI");
        }
    }
}

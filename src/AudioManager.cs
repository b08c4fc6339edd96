/*
 * Owns the game's sound output: Awake creates the effect sources on this object, Start adds a
 * looping 2D music source to the GUI camera, and the Play methods swap clips on that single music
 * source. RefreshAudio reads the volume sliders from GameSettings, and Update then fades the
 * global listener volume toward zero during the mission-loading and pause sections and back to the
 * slider value otherwise. Start must run before any music method or RefreshAudio, because
 * audBackgroundMusic is created there.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Me;

    public float GUIVolume = 0.8f;

    float ListenerVolume = 1f;
    float MusicVolume = 1f;

    public AudioClip MenuMusicClip;
    public AudioClip VictoryMusicClip;
    public AudioClip LoseMusicClip;

    public AudioClip clipGathered;
    public AudioClip clipCoin;

    AudioSource audBackgroundMusic;
    AudioSource audEffect;

    public static AudioSource audGathered;

    // Use this for initialization
    private void Awake()
    {
        // A later instance replaces the earlier one here rather than being destroyed.
        Me = this;

        audGathered = gameObject.AddComponent<AudioSource>();
        audGathered.playOnAwake = false;
        audGathered.loop = false;
        audGathered.clip = clipGathered;

        audEffect = gameObject.AddComponent<AudioSource>();
        audEffect.playOnAwake = false;
        audEffect.loop = false;
    }

    // Use this for initialization
    private void Start()
    {
        NGUITools.soundVolume = GUIVolume;

        audBackgroundMusic = GUIManager.GuiCamera.gameObject.AddComponent<AudioSource>();
        audBackgroundMusic.playOnAwake = false;
        audBackgroundMusic.loop = true;
        audBackgroundMusic.clip = MenuMusicClip;
        audBackgroundMusic.spatialBlend = 0;
        // With spatialBlend 0 the music plays as 2D, and the large min and max distance keep
        // distance attenuation out as well.
        audBackgroundMusic.minDistance = audBackgroundMusic.maxDistance = 1000;

        RefreshAudio();
    }

    public void PlayMenuMusic()
    {
        audBackgroundMusic.clip = MenuMusicClip;
        audBackgroundMusic.loop = true;
        audBackgroundMusic.Play();
    }

    public void StopMusic()
    {
        audBackgroundMusic.Stop();
        // With the clip cleared, the source stays silent until one of the Play methods assigns a
        // clip again.
        audBackgroundMusic.clip = null;
    }

    public void PlayMissionMusic()
    {
        audBackgroundMusic.clip = MissionAssets.Me.BackgroundMusicClip;
        audBackgroundMusic.loop = true;
        audBackgroundMusic.Play();
    }

    public void PlayVictoryMusic()
    {
        audBackgroundMusic.clip = VictoryMusicClip;
        audBackgroundMusic.loop = false;
        audBackgroundMusic.Play();
    }

    public void PlayDefeatMusic()
    {
        audBackgroundMusic.clip = LoseMusicClip;
        audBackgroundMusic.loop = false;
        audBackgroundMusic.Play();
    }

    public static void PlayCoinSound()
    {
        // All effects share audEffect, so starting a new sound cuts off the one already playing.
        Me.PlaySound(Me.clipCoin);
    }

    public void PlaySound(AudioClip clip)
    {
        audEffect.clip = clip;
        audEffect.Play();
    }

    public void RefreshAudio()
    {
        ListenerVolume = GameSettings.SliderValue("AudioVol");
        MusicVolume = GameSettings.SliderValue("MusicVol");

        AudioListener.volume = ListenerVolume;
        audBackgroundMusic.volume = MusicVolume;
    }

    private void Update()
    {
        float GlobalVolume = ListenerVolume;
        switch (GUIManager.CurrentSection.Section)
        {
            case SECTION.LoadMission:
            case SECTION.Pause:
                GlobalVolume = 0;
                break;
        }

        // Lerping by 4 times the unscaled delta each frame gives an exponential fade that keeps
        // running while time scale is 0 in pause; at 60 fps each frame closes about 6.7% of the
        // gap. GlobalVolume is either ListenerVolume or 0, so the Min picks 0 in the silent
        // sections and the slider value elsewhere.
        AudioListener.volume = Mathf.Lerp(AudioListener.volume, Mathf.Min(ListenerVolume, GlobalVolume), 4 * Time.unscaledDeltaTime);
    }
}

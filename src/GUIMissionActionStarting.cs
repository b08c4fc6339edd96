/*
 * Plays the pre-mission intro in which the player and opponent widgets slide together. The caller
 * calls Init, then drives the whole sequence by setting Percent. The setter moves the widgets
 * along curvPosX, turns the gears, scrubs the language-specific animation and fires each sound
 * once as its threshold passes.
 */
using UnityEngine;

public class GUIMissionActionStarting : MonoBehaviour
{
    public UISprite sprBack;
    public UIWidget wdgPlayer;
    public UIWidget wdgOpponent;    
    public AnimationCurve curvPosX;
    public Vector2 curvAdjust;
    public GameObject Effect;
    public Transform[] Gears;

    public Animation AnimAttackFa;
    public Animation AnimAttackEn;

    public AudioClip clipSart;
    public AudioClip clipImpact;    
    public AudioClip clipEnd;

    public AudioSource AudSrc1;
    public AudioSource AudSrc2;
    public AudioSource AudSrc3;

    float _Percent;
    bool firstAudioPlayed;
    bool impactAudioPlayed;
    bool secAudioPlayed;
    bool musicAudioPlayed;

    void Awake()
    {
        // Both language animations start hidden; Init shows only the one matching the current
        // language, and any other language shows neither.
        AnimAttackFa.gameObject.SetActive(false);
        AnimAttackEn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Call Init before each run. It clears the played flags and hides the impact effect so the
    /// sounds and the effect fire again.
    /// </summary>
    public void Init()
    {
        Effect.SetActive(false);
        // Setting Percent to 0 runs the setter and resets the positions without playing the start
        // sound, since that sound needs a value above 0.
        Percent = 0;
        firstAudioPlayed = false;
        impactAudioPlayed = false;
        secAudioPlayed = false;
        musicAudioPlayed = false;
            
        if (GameDic.CurEnumLang == EnumLangs.Fa)
        {
            AnimAttackFa.gameObject.SetActive(true);
        }
        else if (GameDic.CurEnumLang == EnumLangs.En)
        {
            AnimAttackEn.gameObject.SetActive(true);
        }
    }

    public float Percent
    {
        get { return _Percent; }
        set
        {
            _Percent = value;
            Vector3 pos = wdgPlayer.transform.localPosition;
            pos.x = curvPosX.Evaluate(_Percent) * curvAdjust.y;
            wdgPlayer.transform.localPosition = pos;

            // The opponent is mirrored across x = 0, and the gears turn by the player's x offset
            // in degrees.
            Vector3 pos2 = wdgOpponent.transform.localPosition;
            pos2.x = -curvPosX.Evaluate(_Percent) * curvAdjust.y;
            wdgOpponent.transform.localPosition = pos2;

            foreach (Transform gear in Gears)
            {
                gear.localEulerAngles = new Vector3(0f, 0f, pos.x);
            }
            
            // Thresholds are strict, and each flag latches until Init. A jump from 0 straight to
            // 0.75 plays the start, impact and end sounds in the same call, but the music waits
            // until Percent passes 0.8.
            if(_Percent > 0 && !firstAudioPlayed)
            {
                firstAudioPlayed = true;

                AudSrc1.clip = clipSart;
                AudSrc1.Play();
            }

            if(_Percent > 0.2f && !impactAudioPlayed)
            {
                impactAudioPlayed = true;

                AudSrc2.clip = clipImpact;
                Effect.SetActive(true);
                AudSrc2.Play();                                
            }

            if(_Percent > 0.7f && !secAudioPlayed)
            {
                secAudioPlayed = true;

                AudSrc3.clip = clipEnd;
                AudSrc3.Play();                
            }

            if(_Percent > 0.8f && !musicAudioPlayed)
            {
                musicAudioPlayed = true;
                AudioManager.Me.PlayMissionMusic();
            }

            // The clip is scrubbed through normalizedTime rather than played, so it follows
            // Percent forward or backward.
            if (GameDic.CurEnumLang == EnumLangs.Fa)
            {
                AnimAttackFa["Start"].normalizedTime = Percent;
            }
            else if (GameDic.CurEnumLang == EnumLangs.En)
            {
                AnimAttackEn["Start"].normalizedTime = Percent;
            }
        }
    }
}

/*
 * Holds per-mission scene assets as the static Me. ResetFromDB hides one side of each shield by
 * host status and resets the camera. Update drifts the cloud projector left at 15 units per
 * second, wrapping it to x 410 below 0, and feeds a wrapping ground offset to the material.
 */
using UnityEngine;

public class MissionAssets : MonoBehaviour
{
    public static MissionAssets Me;

    public Transform tranCamPos;
    public AudioClip BackgroundMusicClip;
    public Transform CloudProjector;
    public Material MatTransparentGround;

    Color groundColor;
    float GroundAlpha;

    float GroundPos;
    float CloudPos;

    void Awake()
    {
        Me = this;
        GroundAlpha = 0;
    }

    public void ResetFromDB()
    {
        foreach (var shield in MissionManager.Me.Shields)
        {
            var sMiss = shield.GetComponent<MissionShield>();
            if (MissionManager.Host) sMiss.Right.SetActive(false);
            else sMiss.Left.SetActive(false);
        }

        MissionCamera.Me.ResetFromDB();
    }

    void Update()
    {
        var pos = CloudProjector.position;
        pos += Vector3.left * 15 * Time.deltaTime;
        if (CloudProjector.position.x < 0) pos = new Vector3(410, pos.y, pos.z);
        CloudProjector.position = pos;

        GroundPos -= Time.deltaTime * 0.5f;
        // Subtracting the floor keeps the value in [0, 1), so -0.3 becomes 0.7.
        GroundPos -= Mathf.FloorToInt(GroundPos);
        CloudPos -= Time.deltaTime * 0.02f;
        CloudPos -= Mathf.FloorToInt(CloudPos);
        MatTransparentGround.SetFloat("_Pos", GroundPos);
    }
}

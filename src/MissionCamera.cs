/*
 * Moves the mission camera rig, registered as the static Me. ResetFromDB places it at the
 * mission's camera point and sets the direction sign from host status. MoveCam applies player
 * drags within bounds and stamps the time. Update follows the frontmost own unit after five idle
 * seconds, tilts with x, and shakes or sways the inner camera; at the mission's end it slides by
 * trophy result. Shake and EffectMult work through Me.
 */
using UnityEngine;

public class MissionCamera : MonoBehaviour
{
    static public MissionCamera Me;

    public Camera Cam;
    /// <summary>
    /// +1 for the host and -1 otherwise; x comparisons are multiplied by it so that "further ahead"
    /// works in both directions.
    /// </summary>
    internal float LTR;

    internal float ShakeMagnitude;

    internal float CamLastMoved = 0;

    public AnimationCurve curvXPos;
    public AnimationCurve curvYPos;
    public float PosSpeed = 1;
    public float PosAmnt = 1;

    void Awake()
    {
        Me = this;
    }

    public void ResetFromDB()
    {
        transform.position = MissionAssets.Me.tranCamPos.position;
        transform.rotation = MissionAssets.Me.tranCamPos.rotation;
        // Set ten seconds in the past so auto-follow starts at once after a reset.
        CamLastMoved = Time.time - 10;
        ShakeMagnitude = 0;
        Cam.transform.localPosition = new Vector3(0, 0, -50);

        if (MissionManager.Host) LTR = 1;
        else LTR = -1;
    }

    public void MoveCam(float moveX)
    {
        var manager = MissionManager.Me;

        moveX *= manager.CamSensitivity;

        var tr = transform;

        tr.position += new Vector3(moveX, 0, 0);

        // x is held within ±CameraBounds.x, while z has only a lower bound.
        if (tr.position.x < -manager.CameraBounds.x) tr.position = new Vector3(-manager.CameraBounds.x, tr.position.y, tr.position.z);
        if (tr.position.x > manager.CameraBounds.x) tr.position = new Vector3(manager.CameraBounds.x, tr.position.y, tr.position.z);

        if (tr.position.z < manager.CameraBounds.z) tr.position = new Vector3(tr.position.x, tr.position.y, manager.CameraBounds.z);

        CamLastMoved = Time.time;
    }

    void Update()
    {
        var manager = MissionManager.Me;
        if (manager == null) return;

        switch (GameManager.GameMode)
        {
            case Game_MODE.MissionAction:

                if (Time.time - CamLastMoved > 5f)
                {
                    var units = MissionManager.PlayerMovingUnits;
                    var pos = transform.position;
                    var xPos = MissionManager.Me.LineLeft.position.x * LTR;
                    foreach (var unit in units)
                    {
                        if (unit.MyDbUnitData.UnitType == MissionManager.UnitType.Soldier || unit.MyDbUnitData.UnitType == MissionManager.UnitType.Vehicle || unit.MyDbUnitData.UnitType == MissionManager.UnitType.Helicopter)
                        {
                            var myX = unit.transform.position.x;
                            if (myX * LTR > xPos * LTR) xPos = myX;
                        }
                    }

                    // The easing rate grows with idle time past five seconds and caps at 15 × 0.06
                    // = 0.9 per second. The target is 100 units beyond the frontmost unit.
                    pos.x = Mathf.Lerp(pos.x, xPos + LTR * 100, Mathf.Clamp(Time.time - CamLastMoved - 5, 0, 15) * 0.06f * Time.deltaTime);

                    if (pos.x < -manager.CameraBounds.x) pos.x = -manager.CameraBounds.x;
                    if (pos.x > manager.CameraBounds.x) pos.x = manager.CameraBounds.x;

                    transform.position = pos;
                }

                {
                    var angl = transform.localEulerAngles;
                    // Yaw follows x, so x 500 gives -10 degrees.
                    angl.y = transform.position.x * -0.02f;
                    transform.localEulerAngles = angl;
                }

                if (ShakeMagnitude > 0.01f)
                {
                    Cam.transform.localPosition = new Vector3(Random.Range(-ShakeMagnitude, ShakeMagnitude), Random.Range(-ShakeMagnitude, ShakeMagnitude), Random.Range(-ShakeMagnitude, ShakeMagnitude));
                }
                else
                {
                    // Without shake, the inner camera eases toward zero and adds a sway from the
                    // two curves.
                    Cam.transform.localPosition = Vector3.Lerp(Cam.transform.localPosition, Vector3.zero, Time.deltaTime);
                    Cam.transform.localPosition += new Vector3(curvXPos.Evaluate(Time.time * PosSpeed), curvYPos.Evaluate(Time.time * PosSpeed), 0) * PosAmnt;
                }

                break;

            case Game_MODE.MissionEnding:

                // A positive trophy slides the rig to x 100 and a negative one to -100; zero
                // leaves it in place.
                if (MissionManager.MissionTrophy > 0)
                {
                    transform.position = Vector3.Lerp(transform.position, new Vector3(100, transform.position.y, transform.position.z), Time.deltaTime);
                }
                else if (MissionManager.MissionTrophy < 0)
                {
                    transform.position = Vector3.Lerp(transform.position, new Vector3(-100, transform.position.y, transform.position.z), Time.deltaTime);
                }

                Cam.transform.localPosition = Vector3.Lerp(Cam.transform.localPosition, new Vector3(0, 0, -50), Time.deltaTime);

                break;
        }

        ShakeMagnitude = Mathf.Lerp(ShakeMagnitude, 0, 2 * Time.deltaTime);
    }

    static public float EffectMult(Vector3 scenePos)
    {
        // Divides 70 by the x distance, with distances under 50 treated as 50: at most 1.4, and
        // 0.5 at a distance of 140.
        return 70 / Mathf.Max(50, Mathf.Abs(Me.transform.position.x - scenePos.x));
    }

    static public void Shake(float magnitude)
    {
        // Keeps the stronger of the current and the new shake.
        Me.ShakeMagnitude = Mathf.Max(Me.ShakeMagnitude, magnitude);
    }
}

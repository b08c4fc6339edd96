/*
 * Plays a multi-kill banner: ShowKills fills its labels and restarts the animation, and Update
 * drives scale, opacity and rotation from three curves as Percent rises.
 */
using UnityEngine;

public class GUIKills : MonoBehaviour
{

    public UILabel lblKillText;
    public UILabel lblKillNo;
    public UILabel lblKillPrize;

    public AnimationCurve curvScale;
    public Vector2 adjScale;

    public AnimationCurve curvOpacity;
    public Vector2 adjOpacity;

    public AnimationCurve curvRotation;
    public Vector2 adjRotation;

    [Range(0, 1)]
    public float Percent;

    // Use this for initialization
    void Start()
    {

    }

    public void ShowKills(int killNo)
    {
        lblKillNo.text = string.Format("x{0}", killNo);
        lblKillPrize.text = string.Format("+{0:N0}", killNo * CommonDB.MultiKillMoney);
        // Two kills map to the first kill text and three to the second, while higher counts stop
        // at the last entry.
        killNo = Mathf.Clamp(killNo - 2, 0,  CommonDB.Kills.Length - 1);
        lblKillText.text = GameDic.db(CommonDB.Kills[killNo]);
        Percent = 0;
    }
    private UIWidget MyWidget;
    // Update is called once per frame
    void Update()
    {
        if (MyWidget == null)
        {
            MyWidget = GetComponent<UIWidget>();
        }
        // Each curve is sampled at its x factor times Percent and then scaled by its y factor.
        transform.localScale = new Vector3(1, 1, 1) * curvScale.Evaluate(adjScale.x * Percent) * adjScale.y;
		MyWidget.alpha = curvOpacity.Evaluate(adjOpacity.x * Percent) * adjOpacity.y;
        transform.localEulerAngles = Vector3.forward * curvRotation.Evaluate( adjRotation.x * Percent) * adjRotation.y ;
        // Percent reaches 1 after about 2.9 seconds and keeps rising; the Range attribute only
        // limits the inspector.
        Percent += Time.deltaTime * 0.35f;
    }
}

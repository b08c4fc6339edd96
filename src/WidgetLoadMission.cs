/*
 * Shows a loading screen with a random tip and a random splash texture. Once SetData arms it and
 * the panel has almost fully faded in, Update loads either the main base or the AI mission whose
 * number widgetData gives.
 */
#region Using

using UnityEngine;

#endregion

public class WidgetLoadMission : MenuWidget
{
    public Texture[] RaceTextures;
    public UITexture texMainSplash;
    public UILabel lblTipOfTheDay;

    private UIPanel MyPanel;

    private bool LoadLevel;

    #region MAIN

    /// <summary>
    ///     Message sent by Unity on game started
    /// </summary>
    private void Start()
    {
        gameObject.SetActive(true);
        MyPanel = GetComponent<UIPanel>();

        lblTipOfTheDay.text = CommonDB.TipOfTheDays[Random.Range(0, CommonDB.TipOfTheDays.Length)];
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        LoadLevel = true;

        texMainSplash.mainTexture = RaceTextures[Random.Range(0, RaceTextures.Length)];
    }

    #endregion

    public void SetPercent(float percent)
    {
    }

    #region MainUpdate

    /// <summary>
    ///     Update is called once per frame.
    /// </summary>
    private void Update()
    {
        base.Update();

        MyPanel.alpha = ShowPercent;

        // Loading waits until ShowPercent passes 0.99. Clearing LoadLevel afterwards makes the
        // load run once per SetData, and any first value other than "MainBase" or "AI" loads
        // nothing.
        if (LoadLevel && ShowPercent > 0.99f)
        {
            switch (widgetData[0])
            {
                case "MainBase":
                {
                    GameManager.Me.LoadMainBase();
                    break;
                }


                case "AI":
                {
                    GameManager.Me.LoadMission(int.Parse(widgetData[1]));
                    break;
                }
            }

            LoadLevel = false;
        }
    }

    #endregion
}

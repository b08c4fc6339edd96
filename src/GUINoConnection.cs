/*
 * Shows a no-connection indicator that hides itself MaxEnabledTime seconds after Show, while
 * lighting its antennas one more per Interval in a repeating cycle.
 */
using UnityEngine;

public class GUINoConnection : MonoBehaviour 
{
	public GameObject[] Antennas;

	public float Interval = 1;
    public float MaxEnabledTime = 5;
	private float Timer;

	public void Show()
	{
		gameObject.SetActive(true);
		// 設定計時器
		Timer = MaxEnabledTime;
	}
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// 顯示一段時間後自動關掉
		Timer -= Time.deltaTime;

		if(Timer < 0)
			gameObject.SetActive(false);

		// Cycles through Length+1 steps including all-off; with 3 antennas, Interval 1 and time
		// 6.2, floor 6 % 4 = 2 lights the first two.
		int current = Mathf.FloorToInt(Time.time / Interval) % (Antennas.Length + 1);		
		for(int i=0; i<Antennas.Length; i++)
		{
			Antennas[i].SetActive(false);
			if(i < current)
				Antennas[i].SetActive(true);
		}
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base for menus: queued show and hide requests, each animated through ShowPercent in order.
/// </summary>
public class MenuWidget : MonoBehaviour 
{
	[Range(0.0f, 1.0f)]
	public float ShowPercent = 1.0f;
	public AnimationCurve ShowCurve;
	public AnimationCurve HideCurve;
	/// <summary>
	/// With 3, the curve's 0..1 range plays in 1/3 second.
	/// </summary>
	public float AnimationTimeMultiplyer = 3.0f; //Specify how long the animation should take in seconds by creating an graph with x-value between 0 to 1 with the y-value have the offset you want as the threshold of the finished animation.

	float SecondTimer = 0;
	// 用於每次進來執行一次的函數，讓參數可以Update而不用瞬間按按鈕按十次才會叫一次Function
	protected bool UpdateOnSecond = false;
	// 每次更新GUI的資料
	protected string[] widgetData;
	// 表示有設定過資料
	bool DataWasSet;
	// 表示在淡出淡出的過程中
	protected bool IsShowing = false;
	// 保存上個動作的狀態，表示顯示還是關掉
	protected bool LastStateIsShow = true;
	// 保存一串顯示跟關閉的動作
	protected Queue<SHOW> ShowQueue = new Queue<SHOW>();
	// 保存前一次處理的是顯示還是關閉
	bool PrevStat = true;

	protected class SHOW
	{
		public bool Show;
		public float Delay;
		public string Data;
		public SHOW(bool show, float delay, string data)
		{
			Show = show;
			Delay = delay;
			Data = data;
		}
	}

	// 藉由此函數把資料傳進來以及決定是否顯示
	public virtual void Show(float delay, string serializedData)
	{
		// Only the head of the queue is checked, so a show is dropped only when a show is already
		// next.
		if(ShowQueue.Count > 0 && ShowQueue.Peek().Show)
			return;
		else
			ShowQueue.Enqueue(new SHOW(true, RealTime.time + delay, serializedData));
		gameObject.SetActive(true);
	}
	// 藉由此函數把資料關掉，此函數不設定有沒有關閉遊戲整體
	public virtual void Hide()
	{
		if(ShowQueue.Count > 0 && !ShowQueue.Peek().Show)
			return;
		else
			ShowQueue.Enqueue(new SHOW(false, RealTime.time, string.Empty));
	}
	// 分離有設定顯示訊息跟沒有設定的動作
	protected virtual void SetData(string serializedData)
	{
		// Fields are separated by ';'.
		widgetData = serializedData.Split (';');
		DataWasSet = true;
	}
	// 藉由此函數更新遊戲中的GUI資訊
	public virtual void UpdateGUIInfo ()
	{

	}

	// 決定按下Back Button時跳轉的Section
	protected void ChangeBackSection(SECTION backSection)
	{
		// Updates every section entry that uses this widget.
		foreach (SectionStruct sstruct in GUIManager.Me.SectionStructs)
		{
			if(sstruct.SectionWidget == this)
				sstruct.BackSection = backSection;
		}
	}

	// 顯示動畫完成後呼叫
	public virtual void SettledDown()
	{
	}

	public void Update ()
	{
		// 如果有關閉、掀開的狀態，才進入此迴圈
		if (ShowQueue.Count > 0)
		{
			SHOW shw = ShowQueue.Peek();
			if(shw.Show)
			{
				// 第一次掀起來
				if(!PrevStat)
				{
					SetData(shw.Data);
					UpdateGUIInfo();
					PrevStat = true;
				}

				// 上個動作是掀開，則此次動作可以忽略後繼續運算，通常是Data的UpdateGUIInfo(0)
				if(LastStateIsShow)
				{
					ShowQueue.Dequeue();
				}
				// 否則就會拉動的動作
				else
				{
					// 決定是顯示的動作
					ShowPercent = ShowCurve.Evaluate((RealTime.time - shw.Delay) * AnimationTimeMultiplyer);
					IsShowing = true;
					// 如果動作完成
					if(ShowPercent > 0.99F)
					{
						// 忽略此動作
						ShowQueue.Dequeue();
						// 定格全開的畫面
						ShowPercent = 1;
						// 表示上個動作是Show
						LastStateIsShow = true;
						IsShowing = false;
						SettledDown();
					}
				}
			}
			else
			{
				// 如果第一次關閉，將初始狀態會Show
				if(PrevStat)
					PrevStat = false;

				// 上個動作是關閉，則此次動作可以忽略後繼續運算
				if(!LastStateIsShow)
				{
					ShowQueue.Dequeue();
				}
				// 否則就會拉動的動作
				else
				{
					// 是隱藏的控制項
					ShowPercent = 1 - HideCurve.Evaluate((RealTime.time - shw.Delay) * AnimationTimeMultiplyer);
					// 消除drawcall
					if(ShowPercent < 0.01F)
					{
						ShowQueue.Dequeue();
						ShowPercent = 0;
						// 表示上個動作是Hide，執行完此動作後會關閉整個物件
						LastStateIsShow = false;
					}
				}
			}
		}
		// 如果關閉的動作完成，將真正的關閉
		else if(!LastStateIsShow)
		{
			// 當最後動作是關閉動作，將會執行得將整個東西關掉的動作
			gameObject.SetActive(false);
		}
		// Update Data on Second DEFINES HERE FOR ALL MENUWIDGET
		SecondTimer += RealTime.deltaTime;
		// True for one frame each second, and only after SetData has run.
		UpdateOnSecond = false;
		if(SecondTimer >= 1.0f)
		{
			if(DataWasSet)
				UpdateOnSecond = true;
			SecondTimer = 0.0f;
		}
	}
}

/*
 * Lets the player pick one of four states for a setting stored as an int in PlayerPrefs under
 * Name. The indicator is moved onto the chosen state's marker.
 */
using UnityEngine;

public class GUISettingState : MonoBehaviour 
{
	string Name;
	GameSettings.SettingState DefaultState;
	public Transform Indicator;
	public Transform[] States;

	public void btnStateOne_Clicked()
	{
		State = GameSettings.SettingState.One;
	}
	public void btnStateTwo_Clicked()
	{
		State = GameSettings.SettingState.Two;
	}
	public void btnStateThree_Clicked()
	{
		State = GameSettings.SettingState.Three;
	}
	public void btnStateFour_Clicked()
	{
		State = GameSettings.SettingState.Four;
	}

	/// <summary>
	/// Call before using State: the self-assignment then saves the stored or default state and
	/// places the indicator.
	/// </summary>
	public void Initialize(string name, GameSettings.SettingState defState)
	{
		Name = name;
		DefaultState = defState;
		// using Setter
		State = State;
	}

	public GameSettings.SettingState State
	{
		get
		{
			if(PlayerPrefs.HasKey(Name))
				return (GameSettings.SettingState)PlayerPrefs.GetInt(Name);
			else
				return DefaultState;
		}
		set
		{
			PlayerPrefs.SetInt(Name, (int)value);
			// States is indexed by the enum's integer value, so it needs an entry for every value
			// that can be set.
			Indicator.localPosition = States[(int)value].localPosition;
		}
	}
}

/*
 * Slider bound to a float in PlayerPrefs under Name, falling back to DefaultValue when the key is
 * absent.
 */
using UnityEngine;

public class GUISettingSlider : MonoBehaviour 
{
	public UISlider Slider;

	string Name;
	float DefaultValue;

	/// <summary>
	/// The self-assignment afterwards writes the stored or default value back to PlayerPrefs and
	/// moves the slider to it.
	/// </summary>
	public void Initialize(string name, float defValue)
	{
		Name = name;
		DefaultValue = defValue;
		// Use Setter
		Value = Value;
	}
	public void Slider_Changed()
	{
		Value = Slider.value;
	}

	public float Value
	{
		get
		{
			if(PlayerPrefs.HasKey(Name))
				return PlayerPrefs.GetFloat(Name);
			else
				return DefaultValue;
		}
		set
		{
			PlayerPrefs.SetFloat(Name, value);
			Slider.value = value;
		}
	}
}

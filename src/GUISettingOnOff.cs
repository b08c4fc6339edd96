/*
 * Stores a setting's key name and default value given by Initialize.
 */
using UnityEngine;

public class GUISettingOnOff : MonoBehaviour 
{
	string Name;
	bool DefaultValue;

	public void Initialize(string name, bool defValue)
	{
		Name = name;
		DefaultValue = defValue;
	}
}

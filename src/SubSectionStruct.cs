/*
 * Serializable inspector entry pairing a subsection ID with its widget and a name.
 */
using UnityEngine;

[System.Serializable]
public class SubSectionStruct
{
	public SUBSECTION SubSection;
	public MenuWidget SubSectionWidget;
	public string Name = string.Empty;
}

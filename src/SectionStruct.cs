/*
 * Serializable inspector entry pairing a section ID with its widget, its back section and a name;
 * MenuWidget.ChangeBackSection rewrites BackSection.
 */
using UnityEngine;

[System.Serializable]
public class SectionStruct
{
	public SECTION Section;
	public MenuWidget SectionWidget;
	public SECTION BackSection;
	public string Name = string.Empty;
}

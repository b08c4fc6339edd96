/*
 * Serializable inspector entry pairing a popup ID with its widget, the popup to return to and a
 * name.
 */
using UnityEngine;

[System.Serializable]
public class PopupStruct
{
	public POPUP Popup;
	public MenuWidget PopupWidget;
	public POPUP BackPopup;
	public string Name = string.Empty;
}

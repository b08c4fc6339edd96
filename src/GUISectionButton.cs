/*
 * Button handler that sends the GUI manager to the section chosen in the inspector.
 */
using UnityEngine;

public class GUISectionButton : MonoBehaviour
{
	public SECTION CorrespondingSection = SECTION.Home;

	public void GoToCorrespondingSection ()
	{
		GUIManager.GoToSection (CorrespondingSection);
	}
}

/*
 * Holds a mission number; setting IsSelected to true opens the mission-info popup with the data
 * "number#x#y", built from the icon's local position.
 */
using UnityEngine;

public class GUIMissionIcon : MonoBehaviour {

	public Texture SplashTexture;

	bool _IsSelected = false;
	public bool IsSelected { 
		get {
			return _IsSelected;
		}
		set { 
			_IsSelected = value; 
			if(value)
			{
				GUIManager.ShowPopupMessage(POPUP.MissionInfo, string.Format("{0}#{1}#{2}", MissionNo, transform.localPosition.x, transform.localPosition.y));
			}
		}
	}

	internal int MissionNo = 1;

	public void Initialize(int missionNo)
	{
		MissionNo = missionNo;
	}

}

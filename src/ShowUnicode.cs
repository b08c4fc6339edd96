/*
 * Lists every character of the attached input as four hex digits each frame, or shows "Please
 * Enter" when the input is empty.
 */
using UnityEngine;

public class ShowUnicode : MonoBehaviour 
{
	UIInput input;
	public UILabel UnicodeLable;

	// Use this for initialization
	void Start()
	{
		input = GetComponent<UIInput> ();
	}
	
	// Update is called once per frame
	void Update() 
	{
		UnicodeLable.text = string.Empty;

		if (input.value.Length > 0)
		{
			char ch;
			string text = input.value;

			for (int i = 0; i < text.Length; i++)
			{
				ch = text.ToCharArray () [i];
				// Characters are UTF-16 code units, so a character outside the Basic Multilingual
				// Plane shows as two codes.
				UnicodeLable.text += string.Format ("{0:X4} ", (int)ch);
			}
		}
		else
		{
			UnicodeLable.text = "Please Enter";
		}
	}
}

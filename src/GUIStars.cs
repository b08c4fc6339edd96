/*
 * Setting Star hides every star, then shows the first value of them; value must not exceed
 * Stars.Length.
 */
using UnityEngine;

public class GUIStars: MonoBehaviour
{
	public GameObject[] Stars;

	int _Star;
	public int Star
	{
		set
		{
			_Star = value;
			foreach (GameObject star in Stars) 
				star.SetActive(false);
			for (int i=0; i<value; i++) 
			{
				Stars[i].SetActive(true);
			}
		}
		get
		{
			return _Star;
		}
	}
}

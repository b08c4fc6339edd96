/*
 * Holds references for a chat row, with separate name and message labels for own and others'
 * messages.
 */
using UnityEngine;

public class GUIChatItem : MonoBehaviour
{    
	public GameObject objMe;
    public GameObject objOth;
	public UILabel lblNameMe;
    public UILabel lblNameOth;
    public UILabel lblMessageMe;
    public UILabel lblMessageOth;
}

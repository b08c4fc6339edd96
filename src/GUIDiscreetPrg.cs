/*
 * Shows an integer as a row of child sprites, coloring the first Value of them with ColFore and
 * the rest with ColBack.
 */
using UnityEngine;

public class GUIDiscreetPrg : MonoBehaviour
{
    public Color ColBack;
    public Color ColFore;

    private UISprite[] Progress;
    public int _Value;
    public int Value
    {
        get { return _Value; }
        set
        {
            _Value = value;
            if (Progress == null)
            {
                Initialize();
            }
            // Clamping to the last index means index 0 is never recolored; with five sprites,
            // Value 3 colors sprites 1 to 3 with ColFore and sprite 4 with ColBack, and Value 9
            // becomes 4.
            _Value = Mathf.Clamp(_Value, 0, Progress.Length - 1);

            for (int i = 1; i < _Value + 1; i++)
            {
                Progress[i].color = ColFore;
            }
            for (int i = _Value + 1; i < Progress.Length; i++)
            {
                Progress[i].color = ColBack;
            }
        }
    }

    private void Initialize()
    {
        // Inactive children are included, and the lookup happens only once, on the first set.
        Progress = transform.GetComponentsInChildren<UISprite>(true);
    }
}

/*
 * Two animator state behaviours that act when a state is entered: ChangeParameter parses a string
 * set in the inspector into a bool, int or float and writes it to the named animator parameter,
 * and SetAnimSpeed sets the playback speed of the whole animator.
 */
using UnityEngine;

public class ChangeParameter : StateMachineBehaviour
{
    public enum Type
    {
        Bool,
        Int,
        Float
    }

    public Type ParameterType;
    public string ParameterName;
    /// <summary>
    /// Kept as text and parsed on every state entry, so it must parse as the chosen type, e.g. "3"
    /// for Int or "true" for Bool, or the Parse call throws.
    /// </summary>
    public string ParameterValue;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (ParameterType)
        {
            case Type.Bool:
                animator.SetBool(ParameterName, bool.Parse(ParameterValue));
                break;
            case Type.Int:
                animator.SetInteger(ParameterName, int.Parse(ParameterValue));
                break;
            case Type.Float:
                animator.SetFloat(ParameterName, float.Parse(ParameterValue));
                break;
        }
    }
}

public class SetAnimSpeed : StateMachineBehaviour
{
    public float Speed = 1;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The speed applies to the whole Animator and stays in effect after the state exits.
        animator.speed = Speed;
    }
}

/*
 * Writes a random integer into a named Animator parameter when its state is entered, exited, or
 * both, as two flags choose, so transitions can branch on it.
 */
using UnityEngine;

public class RandomParameterIndex : StateMachineBehaviour
{
    [SerializeField]
    private string indexParameterName = "index";
    [SerializeField]
    private int randomIndexMaxRange = 2;
    [SerializeField]
    private bool onStateEnter = true;
    [SerializeField]
    private bool onStateExit;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!onStateEnter)
        {
            return;
        }

        SetIndexToRandomNumber(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!onStateExit)
        {
            return;
        }

        SetIndexToRandomNumber(animator);
    }

    private void SetIndexToRandomNumber(Animator animator)
    {
        // The integer Random.Range excludes its max, so the default 2 yields only 0 or 1.
        animator.SetInteger(indexParameterName, Random.Range(0, randomIndexMaxRange));
    }
}

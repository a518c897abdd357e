using UnityEngine;

/// <summary>
/// Keeps its Animator in the named state.
/// </summary>
public class AnimationLoop : MonoBehaviour
{
    public string animationStateName;

    void Update()
    {
        Animator animator = GetComponent<Animator>();

        if (!animator.GetCurrentAnimatorStateInfo(0).IsName(animationStateName))
        {
            animator.Play(animationStateName);
        }
    }
}

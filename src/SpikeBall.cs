/*
 * Freezes the spike ball's animation by zeroing the Animator's speed; Resume restores the speed
 * that Pause saved.
 */
using UnityEngine;

public class SpikeBall : MonoBehaviour
{
    private float prePauseAnimatorSpeed;

    public void Pause()
    {
        Animator animator = GetComponent<Animator>();

        prePauseAnimatorSpeed = animator.speed;
        animator.speed = 0.0f;
    }

    public void Resume()
    {
        GetComponent<Animator>().speed = prePauseAnimatorSpeed;
    }
}

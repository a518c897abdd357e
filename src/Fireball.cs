/*
 * Flies a pooled fireball. Activate records the pool, shows the fireball and launches it at
 * flightVelocity. Pause keeps the body's velocity and stops it, and StartOrResume puts that kept
 * velocity back.
 */
using UnityEngine;

/// <summary>
/// A fireball of a pool: while active it flies at flightVelocity.
/// </summary>
public class Fireball : MonoBehaviour
{
    public Vector2 flightVelocity;

    public PoolFireball owner { get; private set; }

    /// <summary>
    /// Velocity saved by Pause for StartOrResume to restore.
    /// </summary>
    private Vector2 pausedVelocity;

    public void Activate(PoolFireball owner)
    {
        this.owner = owner;

        gameObject.SetActive(true);
        GetComponent<Rigidbody2D>().velocity = flightVelocity;
    }

    public void Deativate()
    {
        gameObject.SetActive(false);
    }

    public void Pause()
    {
        pausedVelocity = GetComponent<Rigidbody2D>().velocity;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    public void StartOrResume()
    {
        GetComponent<Rigidbody2D>().velocity = pausedVelocity;
    }
}

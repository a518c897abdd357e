/*
 * Plays landClip once on the object's AudioSource when LandSFX is called.
 */
using UnityEngine;

public class FootStepAudioPlayer : MonoBehaviour
{
    public AudioClip landClip;

    public void LandSFX()
    {
        GetComponent<AudioSource>().PlayOneShot(landClip);
    }
}

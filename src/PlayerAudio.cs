/*
 * Plays a given clip once on the object's AudioSource, without stopping other sounds.
 */
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
    public void Play(AudioClip clip)
    {
        GetComponent<AudioSource>().PlayOneShot(clip);
    }
}

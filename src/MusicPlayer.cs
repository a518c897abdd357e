/*
 * Pauses or plays the AudioSource found on the same object.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    public void Pause()
    {
        GetComponent<AudioSource>().Pause();
    }

    public void Play()
    {
        GetComponent<AudioSource>().Play();
    }
}

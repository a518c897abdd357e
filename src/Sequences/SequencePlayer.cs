/*
 * Advances a clock by each frame's delta while playing; when it reaches duration, a looping player
 * wraps it and keeps going, otherwise it stops and calls the callback that Play stored.
 */
using System;
using UnityEngine;

namespace Sequences
{
    /// <summary>
    /// Plays a timed sequence. Update advances it and calls onFinished at its end; a looping one
    /// starts again instead.
    /// </summary>
    public class SequencePlayer : MonoBehaviour
    {
        public float duration;
        public bool loop;

        public bool isPlaying { get; private set; }

        private float time;
        private Action onFinished;

        public void Play(Action onFinished = null)
        {
            this.onFinished = onFinished;
            time = 0;
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void SampleEnd()
        {
            time = duration;
        }

        void Update()
        {
            if (!isPlaying)
                return;

            time += Time.deltaTime;
            if (time < duration)
                return;

            if (loop)
            {
                // Subtracting keeps the overshoot: with duration 1, time 1.3 wraps to 0.3.
                time -= duration;
                return;
            }

            // Cleared before the callback, so a callback that calls Play again keeps the player
            // running.
            isPlaying = false;
            if (onFinished != null)
                onFinished();
        }
    }
}

// Stand-in for the Unity engine's services and components that play, sound or draw: they keep
// their state, and log or record what they would show. The host sets the clock and the keys. Not
// the engine itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public static class Application
    {
        /// <summary>The host clears it to run editor code outside play mode.</summary>
        public static bool isPlaying = true;

        public static bool isEditor { get { return false; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    /// <summary>Set by the host each frame.</summary>
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode
    {
        Space,
        RightArrow
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public static class Input
    {
        /// <summary>The keys that the host holds down.</summary>
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }

    /// <summary>Holds its parameters and the state last played; the controller's transitions are engine data.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1;

        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private string state = string.Empty;

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            bools.TryGetValue(name, out value);
            return value;
        }

        public void Play(string stateName)
        {
            state = stateName;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string state;

        public AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        public bool IsName(string name)
        {
            return state == name;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            Debug.Log(string.Format("AudioSource {0} plays {1}", name, clip == null ? "nothing" : clip.name));
        }

        public void Pause()
        {
            Debug.Log(string.Format("AudioSource {0} pauses", name));
        }

        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log(string.Format("AudioSource {0} plays once {1}", name, clip.name));
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
            Debug.Log(string.Format("ParticleSystem {0} plays at {1}", name, transform.position));
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
    }

    public class TextMesh : Component
    {
        public string text;
    }

    /// <summary>Records what it draws in a list the host reads.</summary>
    public static class Gizmos
    {
        public struct Drawing
        {
            public string shape;
            public Color color;
            public Vector3 from;
            public Vector3 to;
        }

        public static Color color = Color.white;

        public static readonly List<Drawing> drawn = new List<Drawing>();

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            drawn.Add(new Drawing { shape = "line", color = color, from = from, to = to });
        }

        /// <summary>Recorded with its centre in from and a point of its surface in to.</summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
            drawn.Add(new Drawing { shape = "sphere", color = color, from = center, to = center + Vector3.right * radius });
        }
    }
}

// Stand-in for the Unity engine's scene loading. Scenes are engine data and are not written here:
// the host registers a builder for each scene name, and loading a scene runs it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>Runs the scene's builder at once, then sends Awake to what it created.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Action builder;
            if (!builders.TryGetValue(sceneName, out builder))
            {
                Debug.LogError(string.Format("Scene '{0}' couldn't be loaded", sceneName));
                return;
            }

            List<GameObject> before = GameObject.live.ToList();
            builder();
            foreach (GameObject created in GameObject.live.Except(before).ToList())
            {
                created.SendMessage("Awake");
            }
        }
    }
}

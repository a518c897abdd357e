using System.Linq;
using RenvaTra.Applications;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start of the game. Awake opens the store, makes the session, loads the modules and makes
/// the state machine. Update runs the session's clock, then the current state.
/// </summary>
public class SheMain : MonoBehaviour
{
    public static SheMain instance;

    public ApplicationModule moduleGlobal;
    public ModuleGUI moduleGUI;

    public SheSession session;
    public ApplicationStateMachine stateMachine;

    void Awake()
    {
        instance = this;

        Unibiller.Initialise();

        session = new SheSession
        {
            gameSession = new GameSession(),
            sheTime = new SheTimeProvider(),
            musicPlayer = GetComponent<MusicPlayer>()
        };

        LoadModule(moduleGlobal);
        LoadModule(moduleGUI);

        stateMachine = new ApplicationStateMachine();
    }

    /// <summary>
    /// Loads the module's scenes and hands it the scene roots that they bring.
    /// </summary>
    private void LoadModule(ApplicationModule module)
    {
        SceneRoot[] loadedBefore = FindObjectsOfType<SceneRoot>();

        foreach (string sceneName in module.scenesToLoad)
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }

        module.sceneRoots = FindObjectsOfType<SceneRoot>().Except(loadedBefore).ToArray();
        module.Setup();
        module.isLoaded = true;
    }

    void Update()
    {
        session.sheTime.Update(Time.deltaTime);
        stateMachine.Update();
    }
}

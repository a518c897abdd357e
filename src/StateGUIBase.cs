using RenvaTra.Applications;

/// <summary>
/// A game state that reads the modules and the session from the start.
/// </summary>
public class StateGUIBase : ApplicationState
{
    protected ApplicationModule moduleGlobal { get { return SheMain.instance.moduleGlobal; } }

    protected ModuleGUI moduleGUI { get { return SheMain.instance.moduleGUI; } }

    protected SheSession session { get { return SheMain.instance.session; } }
}

using System.Linq;
using RenvaTra.Applications;

/// <summary>
/// The module of the GUI: its scene's root is the view manager.
/// </summary>
public class ModuleGUI : ApplicationModule
{
    public ViewManager viewManager;

    public override void Setup()
    {
        viewManager = sceneRoots.OfType<ViewManager>().FirstOrDefault();
    }
}

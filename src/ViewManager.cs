using System.Linq;
using RenvaTra.Applications;
using RenvaTra.InCommon;

/// <summary>
/// The root of the GUI scene. The views are below it.
/// </summary>
public class ViewManager : SceneRoot
{
    public T GetView<T>() where T : View
    {
        return GetComponentsInChildren<T>(true).FirstOrDefault();
    }

    /// <summary>
    /// Shows exactly the views given and hides the others.
    /// </summary>
    public void SetShowingViews(params View[] views)
    {
        foreach (View view in GetComponentsInChildren<View>(true))
        {
            view.gameObject.SetActive(views.Contains(view));
        }
    }

    protected override void OnValidateSceneRoot(OperationResultHandler resultHandler)
    {
    }

    protected override void OnDisposeSceneRoot()
    {
    }
}

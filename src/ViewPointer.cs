/// <summary>
/// It adds nothing to View; it is a distinct type so that it can be looked up by type.
/// </summary>
public class ViewPointer : View
{
}

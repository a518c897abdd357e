// Stand-ins for namespaces that the scripts name and use nothing of: Unity's UnityEngine.UI and
// UnityEngine.Events, and the console's saved-games plug-in. The compiler sees a namespace of
// another assembly only through a type in it, so each holds one internal marker.
namespace UnityEngine.UI
{
    internal class Marker
    {
    }
}

namespace UnityEngine.Events
{
    internal class Marker
    {
    }
}

namespace SonyPS4SavedGames
{
    internal class Marker
    {
    }
}

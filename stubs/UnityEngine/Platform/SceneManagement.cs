// Stand-in for the UnityEngine.SceneManagement namespace, which the game's files import but do not use.
namespace UnityEngine.SceneManagement
{
    internal static class NamespaceMarker { }
}

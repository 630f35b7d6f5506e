// Stand-in for UnityEngine.KeyCode: the keys the game and the host use, with Unity's numbering.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Mouse0 = 323,
    }
}

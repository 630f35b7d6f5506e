// Stand-in for UnityEngine.Gizmos: editor drawing, which the stand-in has no view for; only the colour is kept.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

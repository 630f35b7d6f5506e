// Stand-in for UnityEngine.RectTransform: a Transform that also keeps the UI layout values set on it.
namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        internal void CopyRect(RectTransform source) => SerializedFields.CopyInto(source, this, null);
    }
}

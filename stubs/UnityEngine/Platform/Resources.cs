// Stand-in for UnityEngine.Resources and AsyncOperation: no asset store to unload from, so the operation is done at once.

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}

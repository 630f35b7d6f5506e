// Stand-in for UnityEngine.ScriptableObject: data assets created in code, with Unity's serializer filling null fields.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            SerializedFields.FillNulls(so);
            Wake(so);
            return so;
        }

        internal static ScriptableObject CloneAsset(ScriptableObject source)
        {
            var so = (ScriptableObject)Activator.CreateInstance(source.GetType(), true);
            SerializedFields.CopyInto(source, so, null);
            so.name = source.name + "(Clone)";
            Wake(so);
            return so;
        }

        private static void Wake(ScriptableObject so)
        {
            foreach (var name in new[] { "Awake", "OnEnable" })
            {
                var m = so.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                try { m?.Invoke(so, null); }
                catch (System.Reflection.TargetInvocationException e) { EngineLoop.Report(e.InnerException ?? e); }
            }
        }
    }
}

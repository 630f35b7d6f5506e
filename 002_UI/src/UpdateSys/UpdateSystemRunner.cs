using UnityEngine;

namespace UpdateSys
{
    /// <summary>
    /// Hidden component created by <see cref="UpdateSystem"/>; forwards Unity's Update and
    /// LateUpdate with the scaled frame time.
    /// </summary>
    internal sealed class UpdateSystemRunner : MonoBehaviour
    {
        private void Update()
        {
            UpdateSystem.Tick(this, Time.deltaTime);
        }

        private void LateUpdate()
        {
            UpdateSystem.LateTick(this, Time.deltaTime);
        }
    }
}

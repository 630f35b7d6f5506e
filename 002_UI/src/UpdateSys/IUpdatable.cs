namespace UpdateSys
{
    /// <summary>
    /// Ticked once a frame by <see cref="UpdateSystem"/> while registered with StartUpdate.
    /// </summary>
    public interface IUpdatable
    {
        /// <param name="deltaTime">Scaled frame time (Time.deltaTime).</param>
        void OnSystemUpdate(float deltaTime);
    }
}

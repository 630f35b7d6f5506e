namespace UpdateSys
{
    /// <summary>
    /// Ticked once a frame, after every <see cref="IUpdatable"/>, while registered with
    /// StartLateUpdate.
    /// </summary>
    public interface ILateUpdatable
    {
        /// <param name="deltaTime">Scaled frame time (Time.deltaTime).</param>
        void OnSystemLateUpdate(float deltaTime);
    }
}

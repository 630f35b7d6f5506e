namespace Tweening
{
    /// <summary>
    /// The two authored end states of an <see cref="ABTweener"/>.
    /// </summary>
    public enum ABState
    {
        A,
        B
    }
}

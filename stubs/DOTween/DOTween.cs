// Replacement of DOTween's static entry point (only what the game uses: creating sequences).
namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>A new empty sequence; it starts playing on its own once built (autoplay).</summary>
        public static Sequence Sequence() => new Sequence();
    }
}

/*
 * Reports through one read-only flag whether something is unlocked; each implementer supplies the
 * value.
 */
namespace Data.Contracts
{
    public interface IUnlockable
    {
        bool IsUnlocked { get; }
    }
}

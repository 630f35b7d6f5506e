/*
 * Names why a round ended; GameOverData carries it in its Reason field.
 */
namespace Data
{
        public enum GameOverReason
        {
                Collision,
                Timeout
        }
}

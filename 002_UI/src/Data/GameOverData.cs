namespace Data
{
        /// <summary>
        /// Sent with Hub.GameOver; the game-over popups pick themselves by Reason.
        /// </summary>
        public struct GameOverData
        {
                public GameOverReason Reason;
        }
}

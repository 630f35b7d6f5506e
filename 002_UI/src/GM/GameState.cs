namespace GM
{
    /// <summary>
    /// States of the GameManager's state machine, which binds the methods named
    /// &lt;State&gt;_Enter, _Update and _Exit by these names.
    /// </summary>
    public enum GameState
    {
        MainMenu,
        GamePrepare,
        GamePlay,
        Revive,
        GameOver
    }
}

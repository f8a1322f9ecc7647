namespace CaltaTix.Legion
{
    /// <summary>
    /// Where the player is: NONE before the first scene check (and, for a state message, "the
    /// state at the time of the call").
    /// </summary>
    public enum LegionState
    {
        NONE,
        MAINMENU,
        TUTORIAL,
        GAME
    }
}

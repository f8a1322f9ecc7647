namespace CaltaTix.Legion
{
    /// <summary>
    /// Chat channel of a message or of a mute: the battle room, the own team, the clan, or the
    /// place the player is in (main menu or game) for mutes.
    /// </summary>
    public enum ChatChannel
    {
        Battle,
        BattleTeamChat,
        Clan,
        MainMenu,
        InGame
    }
}

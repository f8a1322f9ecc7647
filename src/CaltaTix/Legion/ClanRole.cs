namespace CaltaTix.Legion
{
    /// <summary>
    /// Rank in a clan, highest first: a smaller value may do everything a larger one may.
    /// </summary>
    public enum ClanRole
    {
        Owner,
        Admin,
        Moderator,
        Member
    }
}

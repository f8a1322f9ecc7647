/*
 * Holds a time booster's active-until and restore-at stamps and turns them into dates and flags.
 * Each flag compares ServerUtcTime.Now with a date converted by Utilities.UnixTimeStampToDateTime,
 * so the results change as time passes without any call to update the object.
 */
using System;
using CaltaTix.Legion;
using CaltaTix.Legion.Network;

[Serializable]
public class TimeBooster
{
    public TimeBooster()
    {
    }

    [JsonFieldName("active_to")]
    public long ActiveTo { get; private set; }

    [JsonFieldName("restore_at")]
    public long RestoreAt { get; private set; }

    public DateTime ExpirationDate
    {
        get
        {
            return Utilities.UnixTimeStampToDateTime(ActiveTo);
        }
    }

    public DateTime RestoreDate
    {
        get
        {
            return Utilities.UnixTimeStampToDateTime(RestoreAt);
        }
    }

    public bool IsExpired
    {
        get
        {
            // Strictly later than the expiry, so at the exact expiry instant the booster still
            // counts as active.
            return ServerUtcTime.Now > ExpirationDate;
        }
    }

    public bool IsRestored
    {
        get
        {
            // Measured against RestoreAt alone, with no tie to the active period.
            return ServerUtcTime.Now > RestoreDate;
        }
    }

    public bool IsActive
    {
        // Just the negation of IsExpired; RestoreAt plays no part.
        get { return !IsExpired; }
    }
}

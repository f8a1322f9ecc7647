/// <summary>
/// Kind of advert asked of an ad network: a standard (skippable) advert or a rewarded video.
/// </summary>
public enum AdType
{
    STANDART,
    REWARDED
}

// Stand-in for the AdColony SDK: AdColonyVideoZoneType, the kind of a zone.
public enum AdColonyVideoZoneType
{
    Interstitial,
    V4VC
}

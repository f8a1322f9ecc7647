// Stand-in for the AdColony SDK: AdColonyAd, what is known about an ad that was played.
public class AdColonyAd
{
    public AdColonyAd(string zoneId, bool shown, bool iapEnabled)
    {
        this.zoneId = zoneId;
        this.shown = shown;
        this.iapEnabled = iapEnabled;
    }

    public string zoneId;

    public bool shown;

    public bool iapEnabled;

    public string toString()
    {
        return "zoneId: " + zoneId + ", shown: " + shown + ", iapEnabled: " + iapEnabled;
    }
}

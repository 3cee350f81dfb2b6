// Stand-in for the ironSource SDK's Unity plug-in (not the real SDK): the ad unit names passed to
// IronSource.Agent.init.
public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string OFFERWALL = "offerwall";
    public const string BANNER = "banner";
}

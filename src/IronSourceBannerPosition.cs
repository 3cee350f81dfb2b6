/// <summary>
/// Two banner placements with explicit values 1 and 2; no member is zero.
/// </summary>
public enum IronSourceBannerPosition {
    TOP = 1,
    BOTTOM = 2
}

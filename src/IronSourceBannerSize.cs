/// <summary>
/// Three banner sizes numbered 1 to 3; the default value zero matches no member.
/// </summary>
public enum IronSourceBannerSize {
    BANNER = 1,
    LARGE_BANNER = 2,
    RECTANGLE_BANNER =3
}

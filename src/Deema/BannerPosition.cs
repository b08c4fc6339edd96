namespace Deema
{
    /// <summary>
    /// Where a banner is placed. EnumToJava looks up the Java constant by the value's name, so the
    /// names must stay the Java ones.
    /// </summary>
    public enum BannerPosition
    {
        TOP,
        BOTTOM
    }
}

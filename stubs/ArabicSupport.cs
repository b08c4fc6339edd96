// Stand-in for ArabicSupport (ArabicFixer shapes Persian/Arabic text for the renderer): returns the text.
namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers) { return str; }
    }
}

using ArabicSupport;

namespace UPersian.Utils
{
    public static class UPersianUtils
    {
        /// <summary>
        /// Shapes Persian or Arabic text and turns it for a left-to-right renderer.
        /// </summary>
        public static string RtlFix(string str)
        {
            return ArabicFixer.Fix(str, false, false);
        }
    }
}

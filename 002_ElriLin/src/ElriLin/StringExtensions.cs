using System.Text;

namespace ElriLin
{
    public static class StringExtensions
    {
        /// <summary>
        /// Hides a name on screen: keeps its first character and masks the rest
        /// (letters and digits only, or every character).
        /// </summary>
        public static string Mask(this string source, char maskChar = '*', MaskStyle style = MaskStyle.AlphaNumericOnly)
        {
            if (string.IsNullOrEmpty(source)) return source;
            StringBuilder masked = new StringBuilder(source.Substring(0, 1));
            for (int i = 1; i < source.Length; i++)
                masked.Append(style == MaskStyle.All || char.IsLetterOrDigit(source[i]) ? maskChar : source[i]);
            return masked.ToString();
        }
    }
}

using System.Text;

namespace AccAllService
{
    public static class MyExtensions
    {
        /// <summary>
        /// Writes the Persian (U+06F0-U+06F9) and Arabic-Indic (U+0660-U+0669) digits of a text as
        /// ASCII digits; every other character stays.
        /// </summary>
        public static string PersianToEnglish(this string text)
        {
            var result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c >= '\u06F0' && c <= '\u06F9')
                    result.Append((char)('0' + c - '\u06F0'));
                else if (c >= '\u0660' && c <= '\u0669')
                    result.Append((char)('0' + c - '\u0660'));
                else
                    result.Append(c);
            }
            return result.ToString();
        }
    }
}

/*
 * String extensions that make text config-safe and shorten it for display.
 */
using System.Text;

namespace BetterTrader
{
    public static class StringUtils
    {
        public static string RemoveInvalidConfigCharacters(this string text)
        {
            var index = 0;
            StringBuilder stringBuilder = new StringBuilder(text);
            // A removal leaves the index unchanged, so the next character slides into the checked
            // slot. Example: a$b! becomes ab.
            while (stringBuilder.Length > 0 && index < stringBuilder.Length)
            {
                char ch = stringBuilder[index];
                if (!char.IsLetterOrDigit(ch) && !char.IsWhiteSpace(ch))
                {
                    stringBuilder.Remove(index, 1);
                }
                else
                {
                    ++index;
                }
            }
            return stringBuilder.ToString();
        }
        
        public static string GetWithEllipsis(this string text, int maxLength) {
            // The ellipsis is added beyond maxLength. Example: Trader with maxLength 3 becomes
            // Tra....
            return text.Length <= maxLength ? text : text.Remove(maxLength) + "...";
        }
    }
}

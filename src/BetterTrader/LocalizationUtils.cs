/*
 * Extension that localizes text and then keeps only the letters, digits and whitespace of the
 * result.
 */
namespace BetterTrader
{
    public static class LocalizationUtils
    {
        public static string LocalizeWithNoInvalidConfigCharacters(this Localization localization, string text, params string[] words)
        {
            return localization.Localize(text, words).RemoveInvalidConfigCharacters();
        }
    }
}

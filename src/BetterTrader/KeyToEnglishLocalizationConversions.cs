/*
 * Serializable snapshot of a string map as two parallel lists. itemKeys[i] and
 * itemLocalizedNames[i] come from the same dictionary entry, in the dictionary's enumeration
 * order.
 */
using System;
using System.Collections.Generic;

namespace BetterTrader
{
    [Serializable]
    public class KeyToEnglishLocalizationConversions
    {
        public readonly List<string> itemKeys = new List<string>();
        public readonly List<string> itemLocalizedNames = new List<string>();

        public KeyToEnglishLocalizationConversions(Dictionary<string, string> keyToEnglishLocalizationConversions)
        {
            foreach(var pair in keyToEnglishLocalizationConversions) {
                itemKeys.Add(pair.Key);
                itemLocalizedNames.Add(pair.Value);
            }
        }
    }
}

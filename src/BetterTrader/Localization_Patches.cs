/*
 * Adds the mod's own UI strings to the game's localization each time a language is set up. Each
 * entry of the token table is registered under its key prefixed with bt_. A Harmony reverse patch
 * copies Localization.AddWord into an empty stub, so the method can be called with the instance as
 * the first argument.
 */
using HarmonyLib;
using System.Collections.Generic;

namespace BetterTrader
{
    [HarmonyPatch(typeof(Localization))]
    public class Localization_Patches
    {
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>()
        {
            {"playertitle", "Player"},
            {"tradertitle", "Trader"},
            {"equipped", "Equipped"},
            {"sell", "Sell"},
            {"repair", "Repair"},
            {"repairall", "Repair All"},
            {"repairmaxdur", "Item is already at max durability!"},
            {"tradenewprices", "The Trader has new prices!"},
            {"tradercoinrestock", "Trader has restocked on coins!"},
            {"repairalltooexpensive", "You cannot afford to repair all of your items!"},
            {"repairallnoitems", "You don't have any items in need of repair!"},
            {"repairallcomplete", "All of your items have been repaired!"},
        };

        private const string tokenPrefix = "bt_";

        /// <summary>
        /// Harmony replaces this body with the original AddWord, so the stub never runs as written.
        /// </summary>
        [HarmonyReversePatch]
        [HarmonyPatch("AddWord")]
        private static void AddWordReversePatch(object instance, string key, string text) {
            // Reverse patch Localization.AddWord(key, text)
        }

        [HarmonyPostfix]
        [HarmonyPatch("SetupLanguage")]
        private static void SetupLanguagePostfix(Localization __instance) {
            // Example: the key repairall is registered as bt_repairall with the text Repair All.
            foreach (var token in tokens) {
                AddWordReversePatch(__instance, tokenPrefix + token.Key, token.Value);
            }
        }
    }
}

using HarmonyLib;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace BetterTrader
{
    /// <summary>
    /// Runs after those mods' patches so their items are already in m_items.
    /// </summary>
    [HarmonyPatch(typeof(ObjectDB))]
    [HarmonyAfter("randyknapp.mods.epicloot", "com.jotunn.jotunn")]
    [HarmonyPriority(2147482648)]
    public class ObjectDB_Patches
    {
        [HarmonyPostfix]
        [HarmonyPatch("Awake")]
        static void AwakePostfix(ObjectDB __instance)
        {
            RegisterObjectDBItems(__instance.m_items);
        }

        /// <summary>
        /// Copied databases register their items the same way; a key already present is not
        /// rebound.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch("CopyOtherDB")]
        static void CopyOtherDBPostfix(ObjectDB __instance)
        {
            RegisterObjectDBItems(__instance.m_items);
        }

        public static void RegisterObjectDBItems(List<GameObject> objectDB)
        {
            // Values on disk are reloaded before new sections are bound.
            if(File.Exists(BetterTrader.ConfigInstance.ConfigFilePath))
            {
                BetterTrader.ConfigInstance.Reload();
            }

            // Conversions are loaded before lookup and saved at the end, so keys built in English
            // are reused in other languages.
            ItemKeyToEnglishLocalizationConverter.LoadConversions();
           
            var textInfo = new CultureInfo("en-US").TextInfo;
            var stringBuilder = new StringBuilder(200);

            for (var i = 0; i < objectDB.Count; i++) {
                stringBuilder.Clear();
                // Items without an ItemDrop or without icons are skipped; UpdateStore reads
                // m_icons[0].
                if (objectDB[i].TryGetComponent<ItemDrop>(out var itemDrop) && itemDrop.m_itemData.m_shared.m_icons.Length != 0) {
                    // Title case in en-US, e.g. "bronze sword" becomes "Bronze Sword".
                    var localizedName = textInfo.ToTitleCase(Localization.instance.LocalizeWithNoInvalidConfigCharacters(itemDrop.m_itemData.m_shared.m_name));
                    string log;
                    if (ItemKeyToEnglishLocalizationConverter.Conversions.TryGetValue(itemDrop.m_itemData.m_shared.m_name, out var item)) {
                        stringBuilder.Append(item);
                        log = $"Loaded conversion [{itemDrop.m_itemData.m_shared.m_name}]/[{item}] and added it to ObjectDBCache!!";
                    } else if(Localization.instance.GetSelectedLanguage() == "English") {
                        // The key is that name without spaces, e.g. "Bronze Sword" becomes
                        // "BronzeSword".
                        stringBuilder.Append(localizedName).Replace(" ", "");
                        ItemKeyToEnglishLocalizationConverter.Conversions[itemDrop.m_itemData.m_shared.m_name] = stringBuilder.ToString();
                        log = $"Adding [{i}][{stringBuilder}] to ObjectDBCache!";
                    } else {
                        BetterTrader.Log($"Cannot add [{itemDrop.m_itemData.m_shared.m_name}] to ObjectDBCache because the english translation couldn't be found in the conversion save! Be sure to run the game in english first.");
                        continue;
                    }
                    // We can have multiple of the same item, don't ever overwrite
                    if (!BetterTrader.TradeItemsConfig.ContainsKey(stringBuilder.ToString())) {
                        BetterTrader.Log(log);
                        var traderItem = new TraderItem(localizedName, itemDrop);
                        BetterTrader.Instance.InitializeTradeItemConfigBindings(stringBuilder.ToString(), traderItem);
                        BetterTrader.TradeItemsConfig.Add(stringBuilder.ToString(), traderItem);
                    }
                }
            }

            // Saving writes the newly bound item sections.
            BetterTrader.ConfigInstance.Save();
            ItemKeyToEnglishLocalizationConverter.SaveConversions();
        }
    }
}

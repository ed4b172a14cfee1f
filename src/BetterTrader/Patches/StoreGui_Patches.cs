/*
 * Harmony postfixes that replace the store's contents with two lists: the trader's goods and the
 * player's sellable items. After the store wakes, two list views and a coin text are built under
 * it. Each time the store is shown, prices may be rolled again and both lists are rebuilt from the
 * per-item config and the local player's inventory. A row's button buys or sells, moving items and
 * coins in the player's inventory. Any change to the trader's purse goes out as a routed RPC to
 * every peer, and then the lists are rebuilt.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BetterTrader.Patches
{
    [HarmonyPatch(typeof(StoreGui))]
    public class StoreGui_Patches
    {
        /// <summary>
        /// Raised with a list's transform and true just before its rows are replaced, then with
        /// false afterwards.
        /// </summary>
        public static event Action<Transform, bool> OnLoadingItemsChange;
        public static ItemElementUIListView traderListView;
        public static ItemElementUIListView playerListView;
        /// <summary>
        /// Holds, per item key, the factor from the last price roll, in [0.5, 1.5). Items without a
        /// factor keep their configured price.
        /// </summary>
        private static readonly Dictionary<string, float> priceFactors = new Dictionary<string, float>();

        [HarmonyPostfix]
        [HarmonyPatch("Awake")]
        static void AwakePostfix(StoreGui __instance)
        {
            traderListView = CreateListView(__instance.transform, "$bt_tradertitle");
            playerListView = CreateListView(__instance.transform, "$bt_playertitle");
            var traderCoinsObject = new GameObject("TraderCoins");
            traderCoinsObject.transform.SetParent(__instance.transform);
            BetterTrader.TraderCoinsText = traderCoinsObject.AddComponent<Text>();
            BetterTrader.TraderCoinsText.text = Trader_Patches.traderCoins.ToString();
        }

        [HarmonyPostfix]
        [HarmonyPatch("Show")]
        static void ShowPostfix()
        {
            // Prices are rolled again only while the flag is set. Clearing it keeps the same
            // factors on later opens until the flag is set again, and that state is saved at once.
            if (BetterTrader.shouldFluctuateTraderPrices)
            {
                var random = new System.Random();
                foreach (var key in BetterTrader.TradeItemsConfig.Keys)
                {
                    // NextDouble is in [0, 1), so a draw of 0.25 gives a factor of 0.75, and a
                    // purchase price of 100 becomes 75. Only keys present in TradeItemsConfig at
                    // roll time get a factor.
                    priceFactors[key] = 0.5f + (float) random.NextDouble();
                }
                BetterTrader.shouldFluctuateTraderPrices = false;
                EnvMan_Patches.SaveDayTrackingValues();
            }
            UpdateStore();
        }

        // The list's loading panel is its child, and gets the list before it wakes, as a prefab would set it
        static ItemElementUIListView CreateListView(Transform parent, string title)
        {
            var listObject = new GameObject(Localization.instance.Localize(title));
            listObject.transform.SetParent(parent);
            var listView = listObject.AddComponent<ItemElementUIListView>();
            var loadingPanelObject = new GameObject("LoadingPanel");
            loadingPanelObject.transform.SetParent(listObject.transform);
            loadingPanelObject.SetActive(false);
            // AccessTools.Field reaches the panel's itemList field by reflection, whether it is
            // public or not.
            AccessTools.Field(typeof(ItemLoadingPanel), "itemList").SetValue(loadingPanelObject.AddComponent<ItemLoadingPanel>(), listView);
            loadingPanelObject.SetActive(true);
            return listView;
        }

        static void UpdateStore()
        {
            var traderElements = new List<ItemElement>();
            foreach (var pair in BetterTrader.TradeItemsConfig)
            {
                // Only items configured as purchasable get a row in the trader's list.
                if (!(bool) pair.Value.configEntries["Purchasable"].BoxedValue) continue;
                var shared = pair.Value.itemDrop.m_itemData.m_shared;
                var element = new ItemElement(pair.Value.itemName, shared.m_icons[0], GetPrice(pair.Key, "Purchase Price"), shared.m_name, ItemElementTypes.Trader);
                // The foreach variables are fresh on each pass, so each button's lambda buys its
                // own item at its own row's price.
                element.tradeAction = () => Buy(pair.Value, element);
                traderElements.Add(element);
            }

            var playerElements = new List<ItemElement>();
            foreach (var itemData in Player.m_localPlayer.GetInventory().GetAllItems())
            {
                // An inventory stack is sellable only if its item name maps to an English key,
                // that key has config, and Sellable is on. Each matching stack gets its own row.
                if (!ItemKeyToEnglishLocalizationConverter.Conversions.TryGetValue(itemData.m_shared.m_name, out var key)
                    || !BetterTrader.TradeItemsConfig.TryGetValue(key, out var traderItem)
                    || !(bool) traderItem.configEntries["Sellable"].BoxedValue) continue;
                var element = new ItemElement(traderItem.itemName, itemData.m_shared.m_icons[0], GetPrice(key, "Sell Price"), itemData.m_shared.m_name, ItemElementTypes.Player);
                // The row holds the exact stack, so a sale takes from that stack.
                element.itemData = itemData;
                element.tradeAction = () => Sell(element);
                playerElements.Add(element);
            }

            SetElements(traderListView, traderElements);
            SetElements(playerListView, playerElements);
            BetterTrader.TraderCoinsText.text = Trader_Patches.traderCoins.ToString();
        }

        static void SetElements(ItemElementUIListView listView, List<ItemElement> elements)
        {
            OnLoadingItemsChange?.Invoke(listView.transform, true);
            listView.SetElements(elements);
            OnLoadingItemsChange?.Invoke(listView.transform, false);
        }

        /// <summary>
        /// The configured price times the item's factor (or 1 without one), with halves rounded to
        /// even. For example, 10 at a factor of 1.25 gives 12.5, which rounds to 12.
        /// </summary>
        static int GetPrice(string key, string priceConfigKey)
        {
            var price = (int) BetterTrader.TradeItemsConfig[key].configEntries[priceConfigKey].BoxedValue;
            return (int) Math.Round(price * (priceFactors.TryGetValue(key, out var factor) ? factor : 1f));
        }

        static void Buy(TraderItem traderItem, ItemElement element)
        {
            // With free buys the cost is 0, so the coin check passes and the trader's purse does
            // not change.
            var cost = CheatStates.PlayerInfiniteCoins ? 0 : element.price * element.tradeAmount;
            var inventory = Player.m_localPlayer.GetInventory();
            var coinName = StoreGui.instance.m_coinPrefab.m_itemData.m_shared.m_name;
            if (inventory.CountItems(coinName) < cost)
            {
                Player.m_localPlayer.Message(MessageHud.MessageType.Center, "You don't have enough coins!");
                return;
            }
            // The item is added before any coins are taken. If the inventory refuses the item,
            // nothing is charged and the lists are not rebuilt.
            if (!inventory.AddItem(traderItem.itemDrop.gameObject, element.tradeAmount)) return;
            inventory.RemoveItem(coinName, cost);
            // Coins the player pays raise the trader's purse.
            ChangeTraderCoins(cost);
        }

        static void Sell(ItemElement element)
        {
            var payment = element.price * element.tradeAmount;
            var traderPays = !CheatStates.TraderInfiniteCoins;
            // The purse is checked only when the trader pays and has coins enabled. With 50 coins
            // in the purse, a 60-coin sale is refused; with Trader Has Coins off, every sale goes
            // through.
            if (traderPays && (bool) BetterTrader.GeneralConfigurations["TraderHasCoins"].BoxedValue && Trader_Patches.traderCoins < payment)
            {
                Player.m_localPlayer.Message(MessageHud.MessageType.Center, "The Trader doesn't have enough coins!");
                return;
            }
            // The sold amount leaves the row's own stack, and then the payment is added as coins,
            // even when the trader pays nothing.
            Player.m_localPlayer.GetInventory().RemoveItem(element.itemData, element.tradeAmount);
            Player.m_localPlayer.GetInventory().AddItem(StoreGui.instance.m_coinPrefab.gameObject, payment);
            ChangeTraderCoins(traderPays ? -payment : 0);
        }

        // The trader's purse changes on every peer, then the store shows anew
        static void ChangeTraderCoins(int amount)
        {
            // Nothing is sent for a zero change or when the trader keeps no coins. Otherwise the
            // new total goes out, not the change: a purse of 1000 and a 75-coin buy send 1075.
            if (amount != 0 && (bool) BetterTrader.GeneralConfigurations["TraderHasCoins"].BoxedValue)
            {
                ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc.Everybody, "BetterTrader_UpdateTraderCoins", Trader_Patches.traderCoins + amount);
            }
            // The lists are rebuilt even when nothing was sent, so the rows follow the player's
            // new inventory.
            UpdateStore();
        }
    }
}

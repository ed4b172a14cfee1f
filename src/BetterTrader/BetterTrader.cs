/*
 * The plug-in's entry point. On waking it keeps itself and its config file in static fields, binds
 * five general settings under keys with spaces removed, starts the trader's purse at the base coin
 * amount and applies every Harmony patch in this assembly. Per-item settings are bound into a
 * TraderItem's entries by InitializeTradeItemConfigBindings. Static fields carry the counters, the
 * fluctuation flag and the coin text that the store and network patches share.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System.Collections.Generic;
using UnityEngine.UI;

namespace BetterTrader
{
    [BepInPlugin("Menthus.bepinex.plugins.BetterTrader", "Better Trader", "2.0.0")]
    public class BetterTrader : BaseUnityPlugin
    {
        public static BetterTrader Instance;
        public static ConfigFile ConfigInstance;
        /// <summary>
        /// A setting named "Trader Has Coins" is stored under "TraderHasCoins", the form that the
        /// patches look up.
        /// </summary>
        public static readonly Dictionary<string, ConfigEntryBase> GeneralConfigurations = new Dictionary<string, ConfigEntryBase>();
        public static readonly Dictionary<string, TraderItem> TradeItemsConfig = new Dictionary<string, TraderItem>();
        public static int daysSinceLastTraderCoinsRefresh = -1;
        public static int daysSinceLastTraderPriceFluctuation = -1;
        public static bool shouldFluctuateTraderPrices;
        public static Text TraderCoinsText;

        private void Awake()
        {
            Instance = this;
            ConfigInstance = Config;
            BindGeneralConfiguration("Trader Price Fluctuation", true);
            BindGeneralConfiguration("Trader Price Fluctuation Frequency", 3);
            BindGeneralConfiguration("Trader Has Coins", true);
            BindGeneralConfiguration("Trader Coin Refresh Frequency", 1);
            BindGeneralConfiguration("Trader Base Coin Amount", 1000);
            // Binding comes first, so the purse starts at the file's value or at the default of
            // 1000.
            Trader_Patches.traderCoins = (int) GeneralConfigurations["TraderBaseCoinAmount"].BoxedValue;
            new Harmony("Menthus.bepinex.plugins.BetterTrader").PatchAll(typeof(BetterTrader).Assembly);
        }

        private void BindGeneralConfiguration<T>(string key, T defaultValue)
        {
            GeneralConfigurations[key.Replace(" ", "")] = Config.Bind("General", key, defaultValue);
        }

        /// <summary>
        /// Each item gets its own section named by the key. It is neither purchasable nor sellable
        /// until configured, and costs 100 to buy and pays 10 on a sale by default.
        /// </summary>
        public void InitializeTradeItemConfigBindings(string key, TraderItem traderItem)
        {
            traderItem.configEntries["Purchasable"] = Config.Bind(key, "Purchasable", false);
            traderItem.configEntries["Purchase Price"] = Config.Bind(key, "Purchase Price", 100);
            traderItem.configEntries["Sellable"] = Config.Bind(key, "Sellable", false);
            traderItem.configEntries["Sell Price"] = Config.Bind(key, "Sell Price", 10);
        }

        /// <summary>
        /// Awake must have run first, since this logs through Instance.
        /// </summary>
        public static void Log(string message = "")
        {
            Instance.Logger.LogInfo(message);
        }
    }
}

/*
 * Advances the Trader's day counters each in-game morning by postfixing EnvMan.OnMorning. When a
 * counter reaches its configured day count, it flags a price fluctuation or refills the Trader's
 * coins. The counters are static fields on BetterTrader, where -1 means not yet loaded. The first
 * morning pulls them from PlayerPrefs, and each morning ends by writing them back. Loading and
 * saving only happen on the server, so a client keeps whatever values it already holds.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace BetterTrader
{
    [HarmonyPatch(typeof(EnvMan))]
    public class EnvMan_Patches
    {
        [HarmonyPostfix]
        [HarmonyPatch("OnMorning")]
        static void OnMorningPostfix()
        {
            // Either counter still at -1 triggers a load, which on a client returns without
            // changing anything.
            if (BetterTrader.daysSinceLastTraderCoinsRefresh == -1 || BetterTrader.daysSinceLastTraderPriceFluctuation == -1)
            {
                LoadDayTrackingValues();
            }

            if((bool) BetterTrader.GeneralConfigurations["TraderPriceFluctuation"].BoxedValue)
            {
                BetterTrader.daysSinceLastTraderPriceFluctuation++;
                // The frequency is clamped to at least 1, so a configured 0 or negative value
                // fluctuates every morning. Example: with frequency 3 and counter 2, the counter
                // becomes 3, 3 >= 3 holds, prices are flagged and the counter resets to 0.
                if (BetterTrader.daysSinceLastTraderPriceFluctuation >= Math.Max(1, (int) BetterTrader.GeneralConfigurations["TraderPriceFluctuationFrequency"].BoxedValue))
                {
                    BetterTrader.shouldFluctuateTraderPrices = true;
                    BetterTrader.daysSinceLastTraderPriceFluctuation = 0;
                    Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, "The Trader has new prices!");
                }
            }

            if ((bool) BetterTrader.GeneralConfigurations["TraderHasCoins"].BoxedValue)
            {
                BetterTrader.daysSinceLastTraderCoinsRefresh++;
                // A refill also needs current coins below the base amount. While the Trader holds
                // at least that many, the counter keeps growing past the frequency, and the refill
                // happens on the first later morning the coins have dropped.
                if (BetterTrader.daysSinceLastTraderCoinsRefresh >= Math.Max(1, (int) BetterTrader.GeneralConfigurations["TraderCoinRefreshFrequency"].BoxedValue)
                    && Trader_Patches.traderCoins < (int) BetterTrader.GeneralConfigurations["TraderBaseCoinAmount"].BoxedValue)
                {
                    BetterTrader.daysSinceLastTraderCoinsRefresh = 0;
                    Trader_Patches.traderCoins = (int) BetterTrader.GeneralConfigurations["TraderBaseCoinAmount"].BoxedValue;
                    // Broadcasts the new amount so each peer's BetterTrader_UpdateTraderCoins
                    // handler applies it through Trader_Patches.UpdateTraderCoins.
                    ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc.Everybody, "BetterTrader_UpdateTraderCoins", Trader_Patches.traderCoins);
                    BetterTrader.TraderCoinsText.text = Trader_Patches.traderCoins.ToString();
                    Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, "The Trader just stocked up on coins!");
                }
            }

            SaveDayTrackingValues();
        }

        static void LoadDayTrackingValues()
        {
            if (!ZNet.instance.IsServer())
            {
                return;
            }
            // Missing keys default to 0 and false, so a fresh save starts counting from zero.
            BetterTrader.daysSinceLastTraderCoinsRefresh = PlayerPrefs.GetInt("BetterTrader_daysSinceLastTraderCoinsRefresh", 0);
            BetterTrader.daysSinceLastTraderPriceFluctuation = PlayerPrefs.GetInt("BetterTrader_daysSinceLastTraderPriceFluctuation", 0);
            // Stored as the text form written by bool.ToString in SaveDayTrackingValues, which
            // bool.Parse reads back.
            BetterTrader.shouldFluctuateTraderPrices = bool.Parse(PlayerPrefs.GetString("BetterTrader_shouldFluctuateTraderPrices", "false"));
        }

        public static void SaveDayTrackingValues()
        {
            if (!ZNet.instance.IsServer())
            {
                return;
            }
            PlayerPrefs.SetInt("BetterTrader_daysSinceLastTraderCoinsRefresh", BetterTrader.daysSinceLastTraderCoinsRefresh);
            PlayerPrefs.SetInt("BetterTrader_daysSinceLastTraderPriceFluctuation", BetterTrader.daysSinceLastTraderPriceFluctuation);
            PlayerPrefs.SetString("BetterTrader_shouldFluctuateTraderPrices", BetterTrader.shouldFluctuateTraderPrices.ToString());
        }
    }
}

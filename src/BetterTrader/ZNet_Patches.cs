/*
 * Sends the server's trader state and settings to each client that connects. A new connection's
 * end gets a handler for the config request. When peer info reaches the server, a postfix writes
 * the trader's coins, both counters, the fluctuation flag and one record per general and per-item
 * setting into a package. It then invokes that handler's name over the same connection.
 */
using BepInEx.Configuration;
using HarmonyLib;

namespace BetterTrader
{
    [HarmonyPatch(typeof(ZNet))]
    public class ZNet_Patches
    {
        [HarmonyPostfix]
        [HarmonyPatch("OnNewConnection")]
        static void OnNewConnectionPostfix(ZNetPeer peer)
        {
            peer.m_rpc.Register<ZPackage>("BetterTrader_RequestServerConfig", Game_Patches.RPC_RequestServerConfig);
        }

        // Written in the order that Game_Patches.RPC_RequestServerConfig reads
        [HarmonyPostfix]
        [HarmonyPatch("RPC_PeerInfo")]
        static void RPC_PeerInfoPostfix(ZRpc rpc)
        {
            // On a client this postfix does nothing.
            if (!ZNet.instance.IsServer())
            {
                return;
            }
            var package = new ZPackage();
            package.Write(Trader_Patches.traderCoins);
            package.Write(BetterTrader.daysSinceLastTraderPriceFluctuation);
            package.Write(BetterTrader.daysSinceLastTraderCoinsRefresh);
            package.Write(BetterTrader.shouldFluctuateTraderPrices);
            // Each record is a tag, then the item key for item settings, then the setting's key,
            // its type name and its value.
            foreach (var config in BetterTrader.GeneralConfigurations)
            {
                package.Write("General");
                WriteConfigEntry(package, config.Key, config.Value);
            }
            foreach (var traderItem in BetterTrader.TradeItemsConfig)
            {
                foreach (var config in traderItem.Value.configEntries)
                {
                    package.Write("TradeItem");
                    package.Write(traderItem.Key);
                    WriteConfigEntry(package, config.Key, config.Value);
                }
            }
            rpc.Invoke("BetterTrader_RequestServerConfig", package);
        }

        static void WriteConfigEntry(ZPackage package, string key, ConfigEntryBase configEntry)
        {
            package.Write(key);
            package.Write(configEntry.BoxedValue.GetType().ToString());
            // A bool is written as a bool, and any other value as an int after its type name. The
            // base coin amount, for example, gives "TraderBaseCoinAmount", "System.Int32", then
            // 1000 by default.
            if (configEntry.BoxedValue is bool value) package.Write(value);
            else package.Write((int) configEntry.BoxedValue);
        }
    }
}

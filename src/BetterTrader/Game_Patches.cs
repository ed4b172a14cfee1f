/*
 * Registers the mod's routed RPCs before Game.Start and implements their handlers, which carry
 * Trader coin amounts, admin lists and teleport positions between clients and the server. Requests
 * to reset coins or teleport go to the server. The server checks the sender against ZNet's private
 * admin list, read by reflection, before answering through another RPC. RPC_RequestServerConfig
 * reads a package holding coins, both day counters and the fluctuation flag, then a run of tagged
 * entries, and writes each value into the matching local BepInEx config entry.
 */
using HarmonyLib;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using BepInEx.Configuration;

namespace BetterTrader
{
    [HarmonyPatch(typeof(Game))]
    public class Game_Patches
    {
        [HarmonyPrefix]
        [HarmonyPatch("Start")]
        static void StartPrefix()
        {
            // Runs as a prefix so the handlers exist before the original Start proceeds.
            InitializeRPCMethods();
        }

        static void InitializeRPCMethods()
        {
            ZRoutedRpc.instance.Register("BetterTrader_RequestAdminList", RPC_RequestAdminList);
            ZRoutedRpc.instance.Register<ZPackage>("BetterTrader_SendAdminList", RPC_SendAdminList);
            ZRoutedRpc.instance.Register<string>("BetterTrader_RequestGotoTrader", RPC_RequestGotoTrader);
            ZRoutedRpc.instance.Register<Vector3>("BetterTrader_GotoTrader", RPC_GotoTrader);
            ZRoutedRpc.instance.Register<string>("BetterTrader_RequestResetTraderCoins", RPC_RequestResetTraderCoins);
            ZRoutedRpc.instance.Register<int>("BetterTrader_UpdateTraderCoins", RPC_UpdateTraderCoins);
        }

        /// <summary>
        /// Only the server acts, and only for an admin sender. It broadcasts the configured base
        /// amount through BetterTrader_UpdateTraderCoins instead of setting a value itself.
        /// </summary>
        static void RPC_RequestResetTraderCoins(long sender, string steamID)
        {
            BetterTrader.Log($"Player {sender} requested to reset Trader coins!");
            if (!ZNet.instance.IsServer() || !IsAdmin(sender))
            {
                return;
            }
            ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc.Everybody, "BetterTrader_UpdateTraderCoins", (int) BetterTrader.GeneralConfigurations["TraderBaseCoinAmount"].BoxedValue);
        }

        static void RPC_UpdateTraderCoins(long sender, int traderCoinAmount)
        {
            BetterTrader.Log($"Trader's coins were set to {traderCoinAmount} via RPC");
            Trader_Patches.UpdateTraderCoins(traderCoinAmount);
        }

        static void RPC_RequestGotoTrader(long sender, string steamID)
        {
            BetterTrader.Log($"Player {sender} requested to go to Trader!");
            if (!ZNet.instance.IsServer() || !IsAdmin(sender))
            {
                return;
            }

            // Replies to the requester with the position of the first location whose prefab name
            // is Vendor_BlackForest; if none matches, no reply is sent.
            foreach(var location in ZoneSystem.instance.GetLocationList()) {
                if (location.m_location.m_prefabName != "Vendor_BlackForest") 
                    continue;

                ZRoutedRpc.instance.InvokeRoutedRPC(sender, "BetterTrader_GotoTrader", location.m_position);
                return;
            }
        }

        static void RPC_GotoTrader(long sender, Vector3 position)
        {
            BetterTrader.Log("gototrader request accepted!");
            // Moves the local player straight to the location position the server sent back.
            Player.m_localPlayer.transform.position = position;
        }

        static void RPC_RequestAdminList(long sender)
        {
            if(!ZNet.instance.IsServer()) {
                return;
            }

            BetterTrader.Log($"Player {sender} requested admin list!");
            ZPackage package = new ZPackage();
            // m_adminList is private on ZNet, so AccessTools reads it by reflection. If the value
            // is missing or not a SyncedList, the result is null and an empty package is sent.
            List<string> list = (AccessTools.Field(typeof(ZNet), "m_adminList").GetValue(ZNet.instance) as SyncedList)?.GetList();
            if (list != null) {
                // Writes each admin ID as a string in list order, which RPC_SendAdminList reads
                // back until the package ends.
                for (int index = 0; index < list.Count; ++index)
                    package.Write(list[index]);
            }
            ZRoutedRpc.instance.InvokeRoutedRPC(sender, "BetterTrader_SendAdminList", package);
        }

        static void RPC_SendAdminList(long sender, ZPackage zPackage)
        {
            BetterTrader.Log("Received admin list!");
            // Reads strings until the read position equals the package size. The logged position
            // is the offset before that string is read, and an empty package logs only the header
            // line.
            while(zPackage.GetPos() != zPackage.Size()) {
                BetterTrader.Log($"Admin [{zPackage.GetPos()}][{zPackage.ReadString()}]");
            }
        }

        public static void RPC_RequestServerConfig(ZRpc rpc, ZPackage zPackage)
        {
            BetterTrader.Log("Received requestServerConfig");
            // Only a pure client applies the server's values; a host or dedicated server keeps its
            // own.
            if (ZNet.instance.IsDedicated() || ZNet.instance.IsServer())
            {
                return;
            }
            BetterTrader.Log($"Received config from server! The zPackage has a position of {zPackage.GetPos()} and size of {zPackage.Size()}");

            // These four header fields are read in a fixed order and must match the order in which
            // the sender wrote them.
            Trader_Patches.UpdateTraderCoins(zPackage.ReadInt());
            BetterTrader.daysSinceLastTraderPriceFluctuation = zPackage.ReadInt();
            BetterTrader.daysSinceLastTraderCoinsRefresh = zPackage.ReadInt();
            BetterTrader.shouldFluctuateTraderPrices = zPackage.ReadBool();

            // Remembers the last printed section, so the log shows a [section] header only when
            // the prefix changes between consecutive entries.
            var currentPrefix = string.Empty;
            while (zPackage.GetPos() != zPackage.Size())
            {
                var key = zPackage.ReadString();
                // A General entry carries the config name, a type tag and a value. A TradeItem
                // entry carries an extra entry-name string after the item name.
                if (key == "General")
                {
                    var prefix = zPackage.ReadString();
                    if (currentPrefix != prefix) {
                        currentPrefix = prefix;
                        BetterTrader.Log();
                        BetterTrader.Log($"[{prefix}]");
                    }
                    if(BetterTrader.GeneralConfigurations.TryGetValue(prefix, out var config)){
                        SetConfigEntry(config, zPackage);
                    } else {
                        // An unknown name still has its type and value consumed with a null entry,
                        // which keeps the read position aligned for the next entry.
                        SetConfigEntry(null, zPackage);
                        BetterTrader.Log();
                        BetterTrader.Log($"[{prefix}] missing! This may be a typo in the server's config file, reach out to administration.");
                    }
                }
                else if(key == "TradeItem") {
                    var prefix = zPackage.ReadString();
                    if (currentPrefix != prefix) {
                        currentPrefix = prefix;
                        BetterTrader.Log();
                        BetterTrader.Log($"[{prefix}]");
                    }

                    if (BetterTrader.TradeItemsConfig.TryGetValue(prefix, out var traderItem)) {
                        // configEntries ignores case, so the sent entry name only needs to match
                        // by letters. The dictionary indexer throws KeyNotFoundException for a
                        // name it lacks.
                        SetConfigEntry(traderItem.configEntries[zPackage.ReadString()], zPackage);
                    } else {
                        // Discards the entry name so the following type tag and value line up.
                        zPackage.ReadString();
                        SetConfigEntry(null, zPackage);
                        BetterTrader.Log();
                        BetterTrader.Log($"[{prefix}] missing! You're either missing a mod or this item wasn't added to Better Trader's ObjectDBCache properly!");
                    }
                }
            }
        }

        static void SetConfigEntry(ConfigEntryBase configEntry, ZPackage zPackage) {
            // The tag is a CLR type name such as System.Boolean, System.Int32 or System.Single.
            // Any other tag reads no value.
            var type = zPackage.ReadString();
            if (type == typeof(bool).ToString())
            {
                var value = zPackage.ReadBool();
                BetterTrader.Log($"{configEntry?.Definition.Key} set to {value}");
                // With a null entry, the value is still read and logged but assigned nowhere.
                configEntry?.BoxedValue = value;
            }
            else if (type == typeof(int).ToString())
            {
                var value = zPackage.ReadInt();
                BetterTrader.Log($"{configEntry?.Definition.Key} set to {value}");
                configEntry?.BoxedValue = value;
            }
            else if (type == typeof(float).ToString())
            {
                var value = zPackage.ReadSingle();
                BetterTrader.Log($"{configEntry?.Definition.Key} set to {value}");
                configEntry?.BoxedValue = value;
            }
        }

        // A sender without a peer is this host
        static bool IsAdmin(long sender)
        {
            // Uses the peer's socket host name as its Steam ID when matching the admin list.
            var steamID = ZNet.instance.GetPeer(sender)?.m_socket.GetHostName() ?? SteamUser.GetSteamID().ToString();
            List<string> list = (AccessTools.Field(typeof(ZNet), "m_adminList").GetValue(ZNet.instance) as SyncedList)?.GetList();
            // A null list makes nobody an admin.
            return list != null && list.Contains(steamID);
        }
    }
}

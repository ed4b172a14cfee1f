/*
 * Adds the mod's console commands to the game terminal by postfixing Terminal.InputText, so they
 * run after the game has handled the typed line. The commands sit in a table keyed by their first
 * word. Typing help lists them under a heading, and any other line whose first word matches runs
 * that command with the space-split line as arguments. Nothing runs unless cheats are enabled, and
 * commands also need ZNet and a local player. gototrader and getadminlist send routed RPCs to the
 * server peer, whose replies reach the handlers in Game_Patches.
 */
using HarmonyLib;
using Steamworks;
using System.Collections.Generic;
using UnityEngine.UI;

namespace BetterTrader
{
    [HarmonyPatch(typeof(Terminal))]
    public class Terminal_Patches
    {
        private static readonly Dictionary<string, ConsoleCommand> additionalCommands = new Dictionary<string, ConsoleCommand>()
        {
            {"resettradercoins", new ConsoleCommand("resettradercoins","resets the Trader's coins to [Trader Base Coin Amount] (found in the config)", (Console console, string[] args) => {
                    // Applies the configured base amount through Trader_Patches.UpdateTraderCoins,
                    // then prints whatever traderCoins holds afterwards.
                    Trader_Patches.UpdateTraderCoins((int) BetterTrader.GeneralConfigurations["TraderBaseCoinAmount"].BoxedValue);
                    console.Print($"Trader coins was reset to {Trader_Patches.traderCoins}");
                })
            },
            {"settradercoins", new ConsoleCommand("settradercoins","sets the Trader's coins", (Console console, string[] args) => {
                    // args[0] is the command word itself, so the amount is args[1]. Example:
                    // settradercoins 500 sets 500, while a missing or non-numeric amount prints
                    // the syntax line.
                    if (args.Length < 2 || !int.TryParse(args[1], out var amount)) {
                        console.Print("Syntax: settradercoins [amount]");
                        return;
                    }

                    Trader_Patches.UpdateTraderCoins(amount);
                    console.Print($"Trader coins was set to {Trader_Patches.traderCoins}");
                })
            },
            {"settraderinfinitecoins", new ConsoleCommand("settraderinfinitecoins","ignores the Trader's coin amount so Player items can always be purchased (only useful if Trader Has Coins = true)", (Console console, string[] args) => {
                    // Each run flips the flag, so running it twice restores the previous state.
                    CheatStates.TraderInfiniteCoins = !CheatStates.TraderInfiniteCoins;
                    console.Print($"SetTraderInfiniteCoins: {CheatStates.TraderInfiniteCoins}");
                    Gogan.LogEvent("Cheats", "TraderInfiniteCoinsEnabled", CheatStates.TraderInfiniteCoins.ToString(), 0);
                })
            },
            {"setplayerinfinitecoins", new ConsoleCommand("setplayerinfinitecoins","ignores the Player's coin amount so they can always purchase items from the Trader", (Console console, string[] args) => {
                    CheatStates.PlayerInfiniteCoins = !CheatStates.PlayerInfiniteCoins;
                    console.Print($"SetPlayerInfiniteCoins: {CheatStates.PlayerInfiniteCoins}");
                    Gogan.LogEvent("Cheats", "PlayerInfiniteCoinsEnabled", CheatStates.PlayerInfiniteCoins.ToString(), 0);
                })
            },
            {"discovertrader", new ConsoleCommand("discovertrader","adds Trader's icon to map", (Console console, string[] args) => {
                    // Marks each Vendor_BlackForest location to always show a placed icon and
                    // prints once per match; if none match, nothing is printed.
                    foreach(var location in ZoneSystem.instance.GetLocationList()) {
                        if (location.m_location.m_prefabName != "Vendor_BlackForest")
                            continue;
                        
                        location.m_location.m_iconAlways = true;
                        location.m_location.m_iconPlaced = true;
                        console.Print("Force discovered Trader!");
                    }
                })
            },
            {"gototrader", new ConsoleCommand("gototrader","teleports directly to the Trader's position", (Console console, string[] args) => {
                    // The server peer ID comes from a reverse patch on ZRoutedRpc. The server
                    // handles the request in RPC_RequestGotoTrader and, for an admin, replies with
                    // the position.
                    ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc_Patches.GetServerPeerIDReversePatch(ZRoutedRpc.instance),
                                                            "BetterTrader_RequestGotoTrader",
                                                            SteamUser.GetSteamID().ToString());
                })
            },
            {"getadminlist", new ConsoleCommand("getadminlist","prints the steamid of every admin set on the server", (Console console, string[] args) => {
                    // The server answers with BetterTrader_SendAdminList, whose handler writes the
                    // IDs to the mod's log, not to this console.
                    ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc_Patches.GetServerPeerIDReversePatch(ZRoutedRpc.instance),
                                                            "BetterTrader_RequestAdminList",
                                                            SteamUser.GetSteamID());
                    console.Print("Sending request to server for admin list!");
                })
            }
        };

        [HarmonyReversePatch]
        [HarmonyPatch("AddString")]
        private static void AddString(object instance, string text) {
            // Reverse patch Terminal.AddString(text)
        }

        [HarmonyPostfix]
        [HarmonyPatch("InputText")]
        static void InputTextPostfix(Console __instance, InputField ___m_input) {
            var text = ___m_input.text;
            // Splits on single spaces, so inputParts[0] is the command word looked up in the
            // table.
            var inputParts = text.Split(' ');
            
            if(!__instance.IsCheatsEnabled()) {
                return;
            }
            
            // Any line starting with help gets the mod's commands appended after the game's own
            // help output, one line per command from ConsoleCommand.ToString.
            if(text.StartsWith("help")) {
                AddString(__instance, "[Better Trader]");
                foreach (var consoleCommand in additionalCommands.Values) {
                    AddString(__instance, consoleCommand.ToString());
                }
            } else if (ZNet.instance && Player.m_localPlayer && additionalCommands.TryGetValue(inputParts[0], out var command)) {
                command.action(__instance, inputParts);
            }
        }
    }
}

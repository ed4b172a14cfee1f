/*
 * Tests for the trade window, driven through console commands on the shared host. The constructor
 * resets everything before each test: cheats on, infinite coins and fluctuation off, filter empty,
 * no price factors, both items tradable at fixed prices, 1000 trader coins, and a player holding
 * 200 coins, 10 wood and one bronze sword.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BetterTrader;
using Plugin = BetterTrader.BetterTrader;
using BetterTrader.Patches;
using HarmonyLib;
using UnityEngine;
using Xunit;

public class StoreTests
{
    private readonly Host host = World.Host;
    private readonly Inventory inventory = Player.m_localPlayer.GetInventory();

    public StoreTests()
    {
        Terminal.m_cheat = true;
        CheatStates.TraderInfiniteCoins = CheatStates.PlayerInfiniteCoins = Plugin.shouldFluctuateTraderPrices = false;
        World.Run("filter");
        ((IDictionary) AccessTools.Field(typeof(StoreGui_Patches), "priceFactors").GetValue(null)).Clear();
        SetItem("Wood", 100, 10);
        SetItem("BronzeSword", 150, 40);
        Trader_Patches.UpdateTraderCoins(1000);
        inventory.GetAllItems().Clear();
        inventory.AddItem(Prefab("Coins"), 200);
        inventory.AddItem(Prefab("Wood"), 10);
        inventory.AddItem(Prefab("BronzeSword"), 1);
    }

    private static void SetItem(string key, int purchasePrice, int sellPrice)
    {
        var entries = Plugin.TradeItemsConfig[key].configEntries;
        entries["Purchasable"].BoxedValue = entries["Sellable"].BoxedValue = true;
        entries["Purchase Price"].BoxedValue = purchasePrice;
        entries["Sell Price"].BoxedValue = sellPrice;
    }

    /// <summary>
    /// Returns the game object of the configured item's ItemDrop, which is what the inventory adds
    /// from.
    /// </summary>
    private static GameObject Prefab(string key) => Plugin.TradeItemsConfig[key].itemDrop.gameObject;

    [Fact]
    public void BothListsShowTheirItemsWithPrices()
    {
        // The trader list shows purchase prices and the player list shows sell prices.
        Assert.Equal("Trader:\n  Wood 100\n  Bronze Sword 150\nPlayer:\n  Wood 10\n  Bronze Sword 40\nTrader coins: 1000\nPlayer coins: 200\n", World.Run("trade"));
    }

    [Fact]
    public void BuyingPaysTheTraderAndAPlayerWhoCannotPayOrHoldItGetsNothing()
    {
        inventory.RemoveItem("$item_wood", 10);
        // The 30 blank-named items fill the inventory, so buying wood changes no coins.
        inventory.GetAllItems().AddRange(Enumerable.Repeat(new ItemDrop.ItemData { m_shared = { m_name = "" } }, 30));
        Assert.EndsWith("Trader coins: 1000\nPlayer coins: 200\n", World.Run("trade", "buy Wood"));
        // The first sword is paid: the trader goes from 1000 + 150 to 1150 and the player from 200
        // − 150 to 50. The second costs 150 against 50 and fails, leaving two swords in total.
        Assert.EndsWith("Trader coins: 1150\nPlayer coins: 50\n", World.Run("buy Bronze Sword"));
        Assert.Contains("You don't have enough coins!", World.Run("buy Bronze Sword"));
        Assert.Equal(2, inventory.CountItems("$item_sword_bronze"));
        Assert.Equal(1150, Trader_Patches.traderCoins);
    }

    [Fact]
    public void SellingIsPaidByTheTraderAndATraderWhoCannotPayBuysNothing()
    {
        // The trader pays 40: 1000 − 40 = 960 and 200 + 40 = 240.
        Assert.EndsWith("Trader coins: 960\nPlayer coins: 240\n", World.Run("trade", "sell Bronze Sword"));
        Assert.Equal(0, inventory.CountItems("$item_sword_bronze"));
        // At 5 coins the trader cannot pay the 10 that one wood costs, so all 10 wood stay.
        Assert.Contains("The Trader doesn't have enough coins!", World.Run("settradercoins 5", "sell Wood"));
        Assert.Equal(10, inventory.CountItems("$item_wood"));
    }

    [Fact]
    public void InfiniteCoinCheatsLetTradesPassWithoutThatSidesCoins()
    {
        inventory.RemoveItem("$item_coins", 200);
        // The player has no coins, but the cheat lets the purchase through, and the trader stays
        // at 1000 because no coins are paid.
        World.Run("setplayerinfinitecoins", "trade", "buy Bronze Sword");
        Assert.Equal(2, inventory.CountItems("$item_sword_bronze"));
        Assert.Equal(1000, Trader_Patches.traderCoins);

        // The trader has 0 coins but still buys one wood at 10 and stays at 0.
        Assert.EndsWith("Trader coins: 0\nPlayer coins: 10\n", World.Run("settradercoins 0", "settraderinfinitecoins", "sell Wood"));
    }

    [Fact]
    public void AFluctuationMorningGivesNewPricesOnceTheStoreShows()
    {
        // A large base price makes the change easy to see.
        SetItem("Wood", 100000, 10);
        // One morning raises this count from 2 to 3, which meets the frequency of 3.
        Plugin.daysSinceLastTraderPriceFluctuation = 2;
        Plugin.daysSinceLastTraderCoinsRefresh = 0;
        var output = World.Run("morning", "trade");
        var price = int.Parse(Regex.Match(output, @"Trader:\n  Wood (\d+)").Groups[1].Value);
        // The fluctuated price lies within half the base price either way, from 50000 to 150000.
        Assert.InRange(price, 50000, 150000);
        Assert.NotEqual(100000, price);
        Assert.False(Plugin.shouldFluctuateTraderPrices);
        Assert.Equal("False", PlayerPrefs.GetString("BetterTrader_shouldFluctuateTraderPrices", ""));
    }

    [Fact]
    public void ALoadingListShowsItsPanelAndCannotBeUsed()
    {
        var seen = new List<string>();
        // Logs the loading flag, whether the list's single loading-panel child is active, and
        // whether its filter field can be used.
        Action<Transform, bool> record = (list, loading) => seen.Add($"{loading} {list.Cast<Transform>().Single(child => child.GetComponent<ItemLoadingPanel>() != null).gameObject.activeSelf}"
            + $" {list.GetComponent<ItemElementUIListView>().itemNameFilter.interactable}");
        World.Run("trade");
        StoreGui_Patches.OnLoadingItemsChange += record;
        World.Run("trade");
        StoreGui_Patches.OnLoadingItemsChange -= record;
        // Only the second trade is recorded. Each of the two lists first shows its panel with the
        // filter disabled, then hides it and enables the filter.
        Assert.Equal(new[] { "True True False", "False False True", "True True False", "False False True" }, seen);
    }

    [Fact]
    public void TheFilterNarrowsTheListAndStopsThePlayerWhileItHasTheFocus()
    {
        host.player.transform.position = new Vector3();
        World.Run("trade");
        // Filtering ignores case, so "bRON" keeps only the bronze sword.
        Assert.StartsWith("Trader:\n  Bronze Sword 150\nPlayer:", World.Run("filter bRON"));
        // While the filter has focus, walking leaves the player at the origin. Once it is cleared,
        // the player moves one unit along z.
        Assert.EndsWith("(0.0, 0.0, 0.0)\n", World.Run("walk"));
        Assert.StartsWith("Trader:\n  Wood 100\n  Bronze Sword 150\n", World.Run("filter"));
        Assert.EndsWith("(0.0, 0.0, 1.0)\n", World.Run("walk"));
    }
}

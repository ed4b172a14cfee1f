/*
 * Tests for the plugin, run against the single host that World starts. They cover the written
 * config file, the English item names used as setting keys, the daily counters, cheat-gated
 * console commands, admin-only server requests and the state sent to a joining client. xUnit makes
 * a new instance for each test, so the constructor runs before every test.
 */
using System.IO;
using BetterTrader;
using Plugin = BetterTrader.BetterTrader;
using UnityEngine;
using Xunit;

public class PluginTests
{
    private readonly Host host = World.Host;

    public PluginTests()
    {
        Terminal.m_cheat = true;
        // Restores the host as the only admin, because ServerAnswersAdminsOnly rewrites this file
        // to list another id.
        File.WriteAllText("adminlist.txt", Host.SteamID + "\n");
    }

    [Fact]
    public void StartWritesTheGeneralSectionAndUsesTheValueEditedBeforeIt()
    {
        var config = File.ReadAllText(World.ConfigPath);
        // World.Start wrote only this key at 1234 before the host started, so the saved file keeps
        // that edited value and adds the rest of the section after it.
        Assert.StartsWith("[General]\nTrader Base Coin Amount = 1234\n", config);
        // The frequency was not in the pre-written file, so this 3 came from the start. The
        // morning test relies on it: a saved count of 1 reaches 3 on the second morning.
        Assert.Contains("Trader Price Fluctuation Frequency = 3\n", config);
        // The reset goes back to the base amount, 1234, read from the edited file.
        Assert.Equal("Trader coins was reset to 1234", World.Run("resettradercoins").Trim());
    }

    [Fact]
    public void ItemsWithAnIconGetTheirSettingsUnderTheirEnglishNames()
    {
        // Keys are compared in order, so only these three items got settings, in this order.
        Assert.Equal(new[] { "Coins", "Wood", "BronzeSword" }, Plugin.TradeItemsConfig.Keys);
        Assert.Contains("[BronzeSword]\nPurchasable = False\nPurchase Price = 100\nSellable = False\nSell Price = 10\n", File.ReadAllText(World.ConfigPath));
    }

    [Fact]
    public void AnotherLanguageReadsTheSavedEnglishNamesAndSkipsAnItemWithNone()
    {
        // The stone has an icon, but no saved English name exists for it, which is the case the
        // test expects to be skipped.
        var stone = new GameObject("item_stone").AddComponent<ItemDrop>();
        stone.m_itemData.m_shared.m_name = "$item_stone";
        stone.m_itemData.m_shared.m_icons = new[] { new Sprite() };
        ObjectDB.instance.m_items.Add(stone.gameObject);
        // Clearing the map forces it to be rebuilt from saved names while the language is Svenska.
        ItemKeyToEnglishLocalizationConverter.Conversions.Clear();
        Localization.instance.SetupLanguage("Svenska");

        var output = World.Output(() => ObjectDB.instance.CopyOtherDB(ObjectDB.instance));
        // English is restored before the asserts, so other tests still see English names even if
        // an assert fails.
        Localization.instance.SetupLanguage("English");

        Assert.Equal("BronzeSword", ItemKeyToEnglishLocalizationConverter.Conversions["$item_sword_bronze"]);
        Assert.Contains("Cannot add [$item_stone] to ObjectDBCache", output);
    }

    [Fact]
    public void MorningsCountDaysFromTheSavedCountersAndActAtTheirFrequencies()
    {
        // Fluctuation is saved at 1 and refresh at 0. The fields are set to -1, a value neither
        // save holds, so the results show the saved values were read.
        PlayerPrefs.SetInt("BetterTrader_daysSinceLastTraderPriceFluctuation", 1);
        PlayerPrefs.SetInt("BetterTrader_daysSinceLastTraderCoinsRefresh", 0);
        Plugin.daysSinceLastTraderPriceFluctuation = -1;
        Plugin.daysSinceLastTraderCoinsRefresh = -1;
        // Starting from 5 coins makes the refresh back to 1234 visible.
        Trader_Patches.UpdateTraderCoins(5);

        var first = World.Run("morning");
        Assert.DoesNotContain("new prices", first);
        Assert.Contains("[TopLeft] The Trader just stocked up on coins!", first);
        Assert.Equal("1234", Plugin.TraderCoinsText.text);

        // The fluctuation count goes 1, 2, 3. It hits the frequency of 3 here and is saved as 0,
        // while the refresh does not fire again.
        var second = World.Run("morning");
        Assert.Contains("[TopLeft] The Trader has new prices!", second);
        Assert.DoesNotContain("stocked up", second);
        Assert.True(Plugin.shouldFluctuateTraderPrices);
        Assert.Equal(0, PlayerPrefs.GetInt("BetterTrader_daysSinceLastTraderPriceFluctuation", -1));
        Assert.Equal("True", PlayerPrefs.GetString("BetterTrader_shouldFluctuateTraderPrices", ""));
    }

    [Fact]
    public void ConsoleCommandsRunOnlyWithCheatsOn()
    {
        // With cheats off, the first command prints nothing. devcommands then turns them back on
        // for the rest of the test.
        Terminal.m_cheat = false;
        Assert.Equal("", World.Run("settradercoins 77"));
        Assert.Contains("Dev commands: True", World.Run("devcommands"));
        Assert.Contains("[Better Trader]\nresettradercoins - resets", World.Run("help"));
        // Both a missing amount and a non-numeric one print the syntax line.
        Assert.Contains("Syntax: settradercoins [amount]", World.Run("settradercoins", "settradercoins many"));
        Assert.Equal("Trader coins was set to 77", World.Run("settradercoins 77").Trim());
        Assert.Contains("Force discovered Trader!", World.Run("discovertrader"));
        // discovertrader marks the first location's icon as always shown.
        Assert.True(ZoneSystem.instance.GetLocationList()[0].m_location.m_iconAlways);
    }

    [Fact]
    public void ServerAnswersAdminsOnly()
    {
        host.player.transform.position = new Vector3();
        Trader_Patches.UpdateTraderCoins(5);
        // The host's id is no longer on the list. The requests below still pass the listed id as
        // their argument, yet nothing happens: the position stays at the origin and the coins stay
        // at 5.
        File.WriteAllText("adminlist.txt", "76561198000000002\n");
        World.Run("gototrader");
        ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc.Everybody, "BetterTrader_RequestGotoTrader", "76561198000000002");
        ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc.Everybody, "BetterTrader_RequestResetTraderCoins", "76561198000000002");
        Assert.Equal(new Vector3(), host.player.transform.position);
        Assert.Equal(5, Trader_Patches.traderCoins);
        // The listed entry shows the file was read again after it was rewritten.
        Assert.Contains("Admin [0][76561198000000002]", World.Run("getadminlist"));

        File.WriteAllText("adminlist.txt", Host.SteamID + "\n");
        World.Run("gototrader");
        // Once the host is admin again, an empty argument is enough for the reset to pass.
        ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc.Everybody, "BetterTrader_RequestResetTraderCoins", "");
        Assert.Equal(ZoneSystem.instance.GetLocationList()[0].m_position, host.player.transform.position);
        Assert.Equal(1234, Trader_Patches.traderCoins);
    }

    [Fact]
    public void AJoiningClientGetsTheServersTraderStateAndSettings()
    {
        var general = Plugin.GeneralConfigurations["TraderCoinRefreshFrequency"];
        var sellable = Plugin.TradeItemsConfig["Wood"].configEntries["Sellable"];
        // The server's values are captured first. Each is then changed locally so that the read
        // can only pass by restoring them.
        var server = (general.BoxedValue, sellable.BoxedValue, Trader_Patches.traderCoins, Plugin.shouldFluctuateTraderPrices);
        var clientEnd = host.Connect();
        general.BoxedValue = 9;
        sellable.BoxedValue = !(bool) sellable.BoxedValue;
        Trader_Patches.UpdateTraderCoins(server.Item3 + 1);
        Plugin.shouldFluctuateTraderPrices = !server.Item4;
        // The client lacks these two entries when it reads, so the sync has to cope with keys it
        // does not have. Both are put back before the assert so later tests still find them.
        Plugin.GeneralConfigurations.Remove("TraderHasCoins", out var hasCoins);
        Plugin.TradeItemsConfig.Remove("Coins", out var coins);
        host.ReadAsClient(clientEnd);
        Plugin.GeneralConfigurations["TraderHasCoins"] = hasCoins;
        Plugin.TradeItemsConfig["Coins"] = coins;
        Assert.Equal(server, (general.BoxedValue, sellable.BoxedValue, Trader_Patches.traderCoins, Plugin.shouldFluctuateTraderPrices));
    }
}

/*
 * Holds the trader's coin total. UpdateTraderCoins sets a new total and shows it in the store's
 * coin text.
 */
namespace BetterTrader
{
    public class Trader_Patches
    {
        public static int traderCoins;

        public static void UpdateTraderCoins(int amount)
        {
            traderCoins = amount;
            BetterTrader.TraderCoinsText.text = traderCoins.ToString();
        }
    }
}

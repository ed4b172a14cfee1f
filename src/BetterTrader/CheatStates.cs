/*
 * Cheat flags: the player buys for free; the trader pays for sales without losing coins.
 */
namespace BetterTrader
{
    public static class CheatStates
    {
        public static bool TraderInfiniteCoins;
        public static bool PlayerInfiniteCoins;
    }
}

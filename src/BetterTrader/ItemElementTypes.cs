/*
 * Marks a store row as the trader's goods or the player's item.
 */
namespace BetterTrader
{
    public enum ItemElementTypes
    {
        Trader,
        Player
    }
}

/*
 * Links an item name and its ItemDrop to that item's config entries. The entries are keyed
 * case-insensitively, which lets RPC_RequestServerConfig look them up by the name sent from the
 * server.
 */
using BepInEx.Configuration;
using System;
using System.Collections.Generic;

namespace BetterTrader
{
    public class TraderItem
    {
        public Dictionary<string, ConfigEntryBase> configEntries;
        public string itemName;
        public ItemDrop itemDrop;

        public TraderItem(string itemName, ItemDrop itemDrop)
        {
            this.itemName = itemName;
            this.configEntries = new Dictionary<string, ConfigEntryBase>(StringComparer.OrdinalIgnoreCase);
            this.itemDrop = itemDrop;
        }
    }
}

// The example host: it plays the game's part (see the README).
using System.Collections.Generic;
using BetterTrader.Patches;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Set as the signed-in user before anything else runs, so every run reports the same id.
    /// </summary>
    public const ulong SteamID = 76561198000000001;
    public readonly Player player;
    private readonly Console console;
    private readonly EnvMan envMan = new EnvMan();

    /// <summary>
    /// The world is built in the order the patches need. The plug-in wakes first, so its config is
    /// bound and its Harmony patches are in place before the store wakes and before any patched
    /// method is called.
    /// </summary>
    public Host()
    {
        SteamUser.SignedInUser = new CSteamID(SteamID);
        System.Console.WriteLine($"Signed in to Steam as {SteamUser.GetSteamID()}");
        new GameObject("BepInEx_Manager").AddComponent<BetterTrader.BetterTrader>();
        // SetupLanguage clears the translations, so it has to come before Item adds its words.
        Localization.instance.SetupLanguage("English");
        new GameObject("ZNet").AddComponent<ZNet>();
        new Game().Start();

        var items = new List<GameObject> { Item("$item_coins", "Coins"), Item("$item_wood", "Wood"), Item("$item_sword_bronze", "Bronze Sword"), Item("$item_noicon", null) };
        var objectDB = new GameObject("ObjectDB");
        // The object is kept inactive while m_items is set, so ObjectDB wakes, and sets its
        // instance, only once the item list is in place.
        objectDB.SetActive(false);
        objectDB.AddComponent<ObjectDB>().m_items = items;
        objectDB.SetActive(true);

        new ZoneSystem().m_locationInstances.Add(new ZoneSystem.LocationInstance
        {
            m_location = new ZoneSystem.ZoneLocation { m_prefabName = "Vendor_BlackForest" },
            m_position = new Vector3(120, 32, -450),
        });

        player = new GameObject("Player").AddComponent<Player>();
        Player.m_localPlayer = player;
        // Starting stacks are 200 coins, 10 wood and one sword; the fourth item, which has no
        // name, is not given.
        player.GetInventory().AddItem(items[0], 200);
        player.GetInventory().AddItem(items[1], 10);
        player.GetInventory().AddItem(items[2], 1);

        var store = new GameObject("Store");
        // The store stays inactive until the coin prefab and root panel are set. StoreGui's Awake
        // and the postfix that builds the two lists and the coin text then run against a finished
        // object.
        store.SetActive(false);
        var storeGui = store.AddComponent<StoreGui>();
        storeGui.m_coinPrefab = items[0].GetComponent<ItemDrop>();
        storeGui.m_rootPanel = new GameObject("RootPanel");
        storeGui.m_rootPanel.transform.SetParent(store.transform);
        // The root panel starts hidden; Show, called by the trade command, makes it active.
        storeGui.m_rootPanel.SetActive(false);
        store.SetActive(true);

        console = new GameObject("Console").AddComponent<Console>();
        console.m_input = console.gameObject.AddComponent<InputField>();
    }

    // An item prefab with its English name; one without a name has no icon either
    private static GameObject Item(string name, string englishName)
    {
        // The object's name drops the leading "$": "$item_wood" gives "item_wood", the same key
        // that AddWord stores and Localize looks up.
        var prefab = new GameObject(name.Substring(1));
        var itemDrop = prefab.AddComponent<ItemDrop>();
        itemDrop.m_itemData.m_shared.m_name = name;
        // Without an English name there is no translation, and m_icons stays empty.
        if (englishName == null) return prefab;
        Localization.instance.AddWord(name.Substring(1), englishName);
        itemDrop.m_itemData.m_shared.m_icons = new[] { new Sprite() };
        return prefab;
    }

    public void Run(string line)
    {
        // For "buy Bronze Sword", verb is "buy" and argument is "Bronze Sword". A line without a
        // space gives the whole line as the verb and an empty argument.
        var verb = line.Split(' ')[0];
        var argument = line.Substring(verb.Length).Trim();
        switch (verb)
        {
            case "morning":
                envMan.OnMorning();
                break;
            case "trade":
                StoreGui.instance.Show();
                PrintStore();
                break;
            case "buy":
            case "sell":
                // Buying presses a row in the trader's list, selling a row in the player's. The
                // row name must match the argument exactly, and only the first match is pressed.
                // Press does nothing for a filtered-out or disabled row.
                foreach (Transform child in (verb == "buy" ? StoreGui_Patches.traderListView : StoreGui_Patches.playerListView).content)
                {
                    if (child.gameObject.name != argument) continue;
                    child.GetComponent<Button>().Press();
                    break;
                }
                PrintStore();
                break;
            case "filter":
                var filter = StoreGui_Patches.traderListView.itemNameFilter;
                // An empty argument clears focus and anything else gives the filter focus, so
                // focus is reported as it would be while a player types. Setting the text applies
                // the filter again only when the text changes.
                if (argument == "") filter.DeactivateInputField();
                else filter.ActivateInputField();
                filter.text = argument;
                PrintStore();
                break;
            case "walk":
                // Each walk moves the player one unit along z.
                player.SetControls(new Vector3(0, 0, 1));
                System.Console.WriteLine($"The player stands at {player.transform.position}");
                break;
            case "join":
                ReadAsClient(Connect());
                break;
            default:
                // Any other line goes to the game console as typed input; "devcommands", for
                // example, toggles cheats.
                console.m_input.text = line;
                console.InputText();
                break;
        }
    }

    // A client joins this server: the connection's two ends; the client's end reads what came later
    public ZRpc Connect()
    {
        // OnNewConnection registers the handlers on the client's end. RPC_PeerInfo on the server's
        // end lets the server-side postfix send its config, which waits in the client's queue.
        var serverEnd = new ZRpc();
        var clientEnd = new ZRpc(serverEnd);
        ZNet.instance.OnNewConnection(new ZNetPeer(clientEnd));
        ZNet.instance.RPC_PeerInfo(serverEnd, new ZPackage());
        return clientEnd;
    }

    public void ReadAsClient(ZRpc clientEnd)
    {
        // While the queue is read, IsServer reports false, so the handlers run as they would on a
        // client.
        ZNet.instance.m_isServer = false;
        clientEnd.Update();
        ZNet.instance.m_isServer = true;
    }

    private void PrintStore()
    {
        foreach (var listView in new[] { StoreGui_Patches.traderListView, StoreGui_Patches.playerListView })
        {
            System.Console.WriteLine(listView.gameObject.name + ":");
            foreach (Transform child in listView.content)
            {
                // Only rows the filter leaves visible are printed, each as its name and price.
                if (child.gameObject.activeSelf) System.Console.WriteLine("  " + child.GetComponent<Text>().text);
            }
        }
        System.Console.WriteLine($"Trader coins: {BetterTrader.BetterTrader.TraderCoinsText.text}");
        System.Console.WriteLine($"Player coins: {player.GetInventory().CountItems("$item_coins")}");
    }

    public static void Main()
    {
        var host = new Host();
        string line;
        while ((line = System.Console.ReadLine()) != null) host.Run(line);
    }
}

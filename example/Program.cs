// The example host: it plays the game's part. It loads Better Trader as BepInEx does, builds a small English world,
// then reads lines from standard input: the verbs in Run, and any other line is typed into the game's console.
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    public const ulong SteamID = 76561198000000001;
    private static readonly Dictionary<string, string> itemNames = new Dictionary<string, string>()
    {
        {"item_coins", "Coins"},
        {"item_wood", "Wood"},
        {"item_sword_bronze", "Bronze Sword"},
    };
    public readonly Player player;
    private readonly Console console;
    private readonly EnvMan envMan = new EnvMan();

    public Host()
    {
        SteamUser.SignedInUser = new CSteamID(SteamID);
        System.Console.WriteLine($"Signed in to Steam as {SteamUser.GetSteamID()}");
        new GameObject("BepInEx_Manager").AddComponent<BetterTrader.BetterTrader>();
        Localization.instance.SetupLanguage("English");
        foreach (var word in itemNames) Localization.instance.AddWord(word.Key, word.Value);
        new GameObject("ZNet").AddComponent<ZNet>();
        new Game().Start();

        var items = new List<GameObject> { Item("$item_coins", true), Item("$item_wood", true), Item("$item_sword_bronze", true), Item("$item_noicon", false) };
        var objectDB = new GameObject("ObjectDB");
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
        player.GetInventory().AddItem(items[0], 200);
        player.GetInventory().AddItem(items[1], 10);
        player.GetInventory().AddItem(items[2], 1);

        var store = new GameObject("Store");
        store.SetActive(false);
        var storeGui = store.AddComponent<StoreGui>();
        storeGui.m_coinPrefab = items[0].GetComponent<ItemDrop>();
        storeGui.m_rootPanel = new GameObject("RootPanel");
        storeGui.m_rootPanel.transform.SetParent(store.transform);
        storeGui.m_rootPanel.SetActive(false);
        store.SetActive(true);

        console = new GameObject("Console").AddComponent<Console>();
        console.m_input = console.gameObject.AddComponent<InputField>();
    }

    private static GameObject Item(string name, bool hasIcon)
    {
        var prefab = new GameObject(name.Substring(1));
        var itemDrop = prefab.AddComponent<ItemDrop>();
        itemDrop.m_itemData.m_shared.m_name = name;
        if (hasIcon) itemDrop.m_itemData.m_shared.m_icons = new[] { new Sprite() };
        return prefab;
    }

    public void Run(string line)
    {
        switch (line.Split(' ')[0])
        {
            case "morning":
                envMan.OnMorning();
                break;
            default:
                console.m_input.text = line;
                console.InputText();
                break;
        }
    }

    public static void Main()
    {
        var host = new Host();
        string line;
        while ((line = System.Console.ReadLine()) != null) host.Run(line);
    }
}

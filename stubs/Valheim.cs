// Stand-in for Valheim's game classes: only what Better Trader and the example host call or patch. RPCs are routed within this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;

        public class SharedData
        {
            public string m_name;
            public Sprite[] m_icons = new Sprite[0];
        }
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();

    private void Awake() => instance = this;

    public void CopyOtherDB(ObjectDB other) => m_items = new List<GameObject>(other.m_items);
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    public int CountItems(string name) => m_inventory.Where(item => item.m_shared.m_name == name).Sum(item => item.m_stack);

    public bool AddItem(GameObject prefab, int amount)
    {
        var shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        var stack = m_inventory.FirstOrDefault(item => item.m_shared == shared);
        if (stack != null) stack.m_stack += amount;
        else if (m_inventory.Count < 8 * 4) m_inventory.Add(new ItemDrop.ItemData { m_shared = shared, m_stack = amount });
        else return false;
        return true;
    }

    public void RemoveItem(ItemDrop.ItemData item, int amount)
    {
        item.m_stack -= amount;
        if (item.m_stack <= 0) m_inventory.Remove(item);
    }

    public void RemoveItem(string name, int amount)
    {
        foreach (var item in m_inventory.Where(item => item.m_shared.m_name == name).ToList())
        {
            var taken = Math.Min(amount, item.m_stack);
            RemoveItem(item, taken);
            amount -= taken;
        }
    }
}

public class MessageHud
{
    public enum MessageType { TopLeft, Center }
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
    private readonly Inventory m_inventory = new Inventory();

    public Inventory GetInventory() => m_inventory;

    public void Message(MessageHud.MessageType type, string msg) => System.Console.WriteLine($"[{type}] {msg}");

    /// <summary>
    /// Always true in this stub; the game's player can be kept from moving.
    /// </summary>
    public bool CanMove() => true;

    public void SetControls(Vector3 movedir)
    {
        if (CanMove()) transform.position += movedir;
    }
}

public class Localization
{
    public static Localization instance = new Localization();
    private readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();
    private string m_language = "English";

    public void SetupLanguage(string language)
    {
        m_language = language;
        m_translations.Clear();
    }

    public void AddWord(string key, string text) => m_translations[key] = text;

    public string GetSelectedLanguage() => m_language;

    public string Localize(string text, params string[] words) => text.StartsWith("$") && m_translations.TryGetValue(text.Substring(1), out var word) ? word : text;
}

public class Terminal : MonoBehaviour
{
    public static bool m_cheat;
    public InputField m_input;

    public bool IsCheatsEnabled() => m_cheat;

    public void InputText()
    {
        if (m_input.text == "devcommands")
        {
            m_cheat = !m_cheat;
            AddString("Dev commands: " + m_cheat);
        }
    }

    public void AddString(string text) => System.Console.WriteLine(text);
}

public class Console : Terminal
{
    public void Print(string text) => AddString(text);
}

public static class Gogan
{
    public static void LogEvent(string category, string action, string label, long value) { }
}

public class EnvMan
{
    public void OnMorning() => Player.m_localPlayer.Message(MessageHud.MessageType.Center, "A new day");
}

public class Game
{
    public void Start() => System.Console.WriteLine("Game started");
}

public class ZoneSystem
{
    public static ZoneSystem instance;
    public List<LocationInstance> m_locationInstances = new List<LocationInstance>();

    public ZoneSystem() => instance = this;

    public List<LocationInstance> GetLocationList() => m_locationInstances;

    public class ZoneLocation
    {
        public string m_prefabName;
        public bool m_iconAlways;
        public bool m_iconPlaced;
    }

    public class LocationInstance
    {
        public ZoneLocation m_location;
        public Vector3 m_position;
    }
}

// The game's admin list file: one entry a line, read as it is now
public class SyncedList
{
    private readonly string m_path;

    public SyncedList(string path) => m_path = path;

    public List<string> GetList() => File.Exists(m_path) ? File.ReadAllLines(m_path).ToList() : new List<string>();
}

public class ZPackage
{
    private readonly MemoryStream m_stream = new MemoryStream();
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;

    public ZPackage()
    {
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    public ZPackage(byte[] data) : this()
    {
        m_writer.Write(data);
        m_stream.Position = 0;
    }

    public void Write(int data) => m_writer.Write(data);
    public void Write(bool data) => m_writer.Write(data);
    public void Write(string data) => m_writer.Write(data);
    public int ReadInt() => m_reader.ReadInt32();
    public bool ReadBool() => m_reader.ReadBoolean();
    public float ReadSingle() => m_reader.ReadSingle();
    public string ReadString() => m_reader.ReadString();
    public int GetPos() => (int) m_stream.Position;
    public int Size() => (int) m_stream.Length;
    public byte[] GetArray() => m_stream.ToArray();
}

public class ZRoutedRpc
{
    public static ZRoutedRpc instance;
    public const long Everybody = 0;
    private readonly long m_id;
    private readonly Dictionary<string, Delegate> m_functions = new Dictionary<string, Delegate>();

    public ZRoutedRpc(long id)
    {
        m_id = id;
        instance = this;
    }

    public void Register(string name, Action<long> f) => m_functions[name] = f;

    public void Register<T>(string name, Action<long, T> f) => m_functions[name] = f;

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
    {
        if ((targetPeerID == Everybody || targetPeerID == m_id) && m_functions.TryGetValue(methodName, out var f))
            Call(f, m_id, parameters);
    }

    // On a listen server the server is this peer
    private long GetServerPeerID() => m_id;

    // Calls f with the sender and the arguments that it takes; a package arrives as a copy
    internal static void Call(Delegate f, object sender, object[] parameters) =>
        f.DynamicInvoke(parameters.Prepend(sender).Take(f.Method.GetParameters().Length)
            .Select(parameter => parameter is ZPackage package ? new ZPackage(package.GetArray()) : parameter).ToArray());
}

// One end of a connection: what the other end invokes arrives when this end reads (Update)
public class ZRpc
{
    private ZRpc m_other;
    private readonly Dictionary<string, Delegate> m_functions = new Dictionary<string, Delegate>();
    private readonly Queue<(string method, object[] parameters)> m_received = new Queue<(string, object[])>();

    public ZRpc(ZRpc other = null)
    {
        m_other = other;
        if (other != null) other.m_other = this;
    }

    public void Register<T>(string name, Action<ZRpc, T> f) => m_functions[name] = f;

    public void Invoke(string method, params object[] parameters) => m_other.m_received.Enqueue((method, parameters));

    public void Update()
    {
        while (m_received.TryDequeue(out var call))
            if (m_functions.TryGetValue(call.method, out var f)) ZRoutedRpc.Call(f, this, call.parameters);
    }
}

public interface ISocket
{
    string GetHostName();
}

public class ZNetPeer
{
    public ZRpc m_rpc;
    public ISocket m_socket;

    public ZNetPeer(ZRpc rpc) => m_rpc = rpc;
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    public bool m_isServer = true;
    private SyncedList m_adminList;

    private void Awake()
    {
        instance = this;
        m_adminList = new SyncedList("adminlist.txt");
        new ZRoutedRpc(new System.Random().Next(1, int.MaxValue));
    }

    public bool IsServer() => m_isServer;

    /// <summary>
    /// Fixed to false in this stub; the game's method reports whether it runs as a dedicated
    /// server.
    /// </summary>
    public bool IsDedicated() => false;

    // Routed calls here come only from this host
    public ZNetPeer GetPeer(long uid) => null;

    public void OnNewConnection(ZNetPeer peer) => peer.m_rpc.Register<ZPackage>("PeerInfo", RPC_PeerInfo);

    /// <summary>
    /// Empty in this stub; the game's handler reads the peer's details from the package.
    /// </summary>
    public void RPC_PeerInfo(ZRpc rpc, ZPackage pkg) { }
}

public class StoreGui : MonoBehaviour
{
    public static StoreGui instance;
    public ItemDrop m_coinPrefab;
    public GameObject m_rootPanel;

    private void Awake() => instance = this;

    public void Show() => m_rootPanel.SetActive(true);
}

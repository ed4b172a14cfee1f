// Stand-in for Steamworks.NET: the id of the user that the host signed in with.
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong steamID) => m_SteamID = steamID;

        public override string ToString() => m_SteamID.ToString();
    }

    public static class SteamUser
    {
        public static CSteamID SignedInUser;

        public static CSteamID GetSteamID() => SignedInUser;
    }
}

/*
 * Hashes the mod's own assembly file with MD5 and returns 32 uppercase hex characters.
 * BitConverter.ToString joins the bytes with dashes, which are then removed.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace BetterTrader
{
    public static class MD5Utils
    {
        public static string GetMD5Checksum()
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(Assembly.GetExecutingAssembly().Location))
                {
                    return System.BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                }
            }
        }
    }
}

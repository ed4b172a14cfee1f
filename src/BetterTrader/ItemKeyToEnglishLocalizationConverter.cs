/*
 * Keeps a static map from item keys to English names and persists it with BinaryFormatter in a
 * file named languageconversions beside the mod's assembly. Saving flattens the map into a
 * KeyToEnglishLocalizationConversions object holding two parallel lists. Loading walks those lists
 * and adds to or overwrites entries in the map. A custom binder limits what deserialization may
 * create to that class and string lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BetterTrader
{
    public class ItemKeyToEnglishLocalizationConverter
    {
        public static Dictionary<string, string> Conversions { get; private set; } = new Dictionary<string, string>();
        
        const string conversionsFileName = "languageconversions";

        public static void LoadConversions() {
            var binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new ConversionsBinder();
            // On first run, OpenOrCreate makes an empty file, which the length check below treats
            // as nothing to load.
            var fileStream = new FileStream(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), conversionsFileName), FileMode.OpenOrCreate);
            if (fileStream.Length == 0) {
                BetterTrader.Log("Cannot load conversions.save because it's empty!");
                fileStream.Close();
                return;
            }
            var savedConversions = binaryFormatter.Deserialize(fileStream) as KeyToEnglishLocalizationConversions;
            if (savedConversions != null)
            {
                for (int i = 0; i < savedConversions.itemKeys.Count; i++)
                {
                    // Pairs keys and names by index, so both lists must have been filled together.
                    // A loaded key replaces an existing entry with the same key.
                    Conversions[savedConversions.itemKeys[i]] = savedConversions.itemLocalizedNames[i];
                }
            }
            fileStream.Close();
        }

        public static void SaveConversions() {
            var binaryFormatter = new BinaryFormatter();
            var fileStream = new FileStream(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), conversionsFileName), FileMode.OpenOrCreate);
            // Writes the whole current map as one snapshot object.
            binaryFormatter.Serialize(fileStream, new KeyToEnglishLocalizationConversions(Conversions));
            fileStream.Close();
        }

        private sealed class ConversionsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Any type other than the conversions class or a List<string> throws
                // SerializationException, which aborts Deserialize.
                if (typeName == typeof(KeyToEnglishLocalizationConversions).FullName)
                    return typeof(KeyToEnglishLocalizationConversions);
                if (typeName != null && typeName.StartsWith("System.Collections.Generic.List`1[[System.String,"))
                    return typeof(List<string>);
                throw new SerializationException($"Unexpected type {typeName} in conversions file");
            }
        }
    }
}

// Stand-in for Unity Localization (Unity package, not served by any registry).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    public class LocaleIdentifier
    {
        public string Code { get; }
        public LocaleIdentifier(string code) { Code = code; }
    }

    public class Locale
    {
        public LocaleIdentifier Identifier { get; }
        public Locale(string code) { Identifier = new LocaleIdentifier(code); }
    }

    // An inspector field of BeginYearPanelManager's, which nothing reads
    [System.Serializable]
    public class LocalizedString
    {
    }
}

namespace UnityEngine.Localization.Tables
{
    public struct TableReference
    {
        public string TableCollectionName { get; }
        public TableReference(string name) { TableCollectionName = name; }
        public static implicit operator TableReference(string name) => new TableReference(name);
    }

    public struct TableEntryReference
    {
        public string Key { get; }
        public TableEntryReference(string key) { Key = key; }
        public static implicit operator TableEntryReference(string key) => new TableEntryReference(key);
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        /// <summary>
        /// Fixed to English and French here; Unity loads the available locales from the project's
        /// settings.
        /// </summary>
        public List<Locale> Locales { get; } = new List<Locale> { new Locale("en"), new Locale("fr") };
    }

    public class LocalizedStringDatabase
    {
        readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> cache = new();

        // Tables of a locale: Data/Strings/<code>.json, { "<table>": { "<key>": "<text>" } }, read once.
        Dictionary<string, Dictionary<string, string>> Tables(string code)
        {
            if (!cache.TryGetValue(code, out var tables))
            {
                string path = Path.Combine(Engine.DataDir, "Strings", code + ".json");
                tables = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path))
                    : new();
                cache[code] = tables;
            }
            return tables;
        }

        public string GetLocalizedString(TableReference table, TableEntryReference entry, params object[] arguments)
        {
            string code = LocalizationSettings.SelectedLocale?.Identifier.Code ?? "en";
            if (!Tables(code).TryGetValue(table.TableCollectionName ?? "", out var t) || !t.TryGetValue(entry.Key ?? "", out var text))
                return "No translation found for '" + entry.Key + "' in " + table.TableCollectionName;
            return arguments != null && arguments.Length > 0 ? string.Format(text, arguments) : text;
        }
    }

    public static class LocalizationSettings
    {
        public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        /// <summary>
        /// Setting the locale raises no event here, unlike Unity, which fires
        /// SelectedLocaleChanged.
        /// </summary>
        public static Locale SelectedLocale { get; set; } = AvailableLocales.Locales[0];
    }
}

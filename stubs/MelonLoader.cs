/*
 * Stand-in for MelonLoader, the mod loader that hosts the mod in the game: melons with their info,
 * assembly, logger and lifecycle callbacks, the console logger, and the preferences with their
 * entries, saved to and read from UserData/MelonPreferences.cfg in a plain text form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace MelonLoader
{
    /// <summary>Names the melon type of an assembly, with its name, version and author.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class MelonInfoAttribute : Attribute
    {
        public MelonInfoAttribute(Type type, string name, string version, string author)
        {
            SystemType = type;
            Name = name;
            Version = version;
            Author = author;
        }

        public Type SystemType { get; }
        public string Name { get; }
        public string Version { get; }
        public string Author { get; }
    }

    /// <summary>The assembly a melon was loaded from.</summary>
    public sealed class MelonAssembly
    {
        public MelonAssembly(Assembly assembly) => Assembly = assembly;
        public Assembly Assembly { get; }
        public string Location => Assembly.Location;
    }

    public abstract class MelonBase
    {
        /// <summary>Melons registered by the loader, in loading order.</summary>
        public static readonly List<MelonBase> RegisteredMelons = new();

        private MelonLogger.Instance _logger;

        public MelonInfoAttribute Info { get; set; }
        public MelonAssembly MelonAssembly { get; set; }
        public MelonLogger.Instance LoggerInstance => _logger ??= new MelonLogger.Instance(Info?.Name ?? GetType().Name);
    }

    /// <summary>A mod: the loader calls these callbacks over its life.</summary>
    public abstract class MelonMod : MelonBase
    {
        public virtual void OnInitializeMelon() { }
        public virtual void OnUpdate() { }
        public virtual void OnDeinitializeMelon() { }
    }

    /// <summary>Console logger.</summary>
    public static class MelonLogger
    {
        public static void Msg(string text) => Console.WriteLine(text);
        public static void Warning(string text) => Console.WriteLine("[Warning] " + text);
        public static void Error(string text) => Console.WriteLine("[Error] " + text);

        /// <summary>Logger of one melon: each line carries its name.</summary>
        public sealed class Instance
        {
            private readonly string _name;
            public Instance(string name) => _name = name;
            public void Msg(string text) => MelonLogger.Msg($"[{_name}] {text}");
            public void Error(string text) => MelonLogger.Error($"[{_name}] {text}");
        }
    }

    /// <summary>Debug-level log lines.</summary>
    public static class MelonDebug
    {
        /// <summary>
        /// MelonDebug.Msg prints on every call in this stub, while MelonLoader's version prints
        /// only when the loader runs in debug mode.
        /// </summary>
        public static void Msg(string text) => Console.WriteLine("[Debug] " + text);
    }

    public static class MelonPreferences
    {
        private const string FilePath = "UserData/MelonPreferences.cfg";

        public static readonly List<MelonPreferences_Category> Categories = new();

        /// <summary>
        /// In this stub, a second call with the same identifier adds a second category, and a null
        /// or empty identifier is accepted. MelonLoader instead returns the category it already
        /// holds and throws on an empty identifier.
        /// </summary>
        public static MelonPreferences_Category CreateCategory(string identifier, string display_name = null, bool is_hidden = false)
        {
            var category = new MelonPreferences_Category(identifier, display_name, is_hidden, ReadSection(identifier));
            Categories.Add(category);
            return category;
        }

        /// <summary>Writes every category: [Category], then Identifier = value.</summary>
        public static void Save()
        {
            // This stub writes each value bare through invariant ToString, with strings unquoted,
            // and ReadSection reads that same plain form back. MelonLoader writes and reads this
            // file as TOML instead.
            var text = new StringBuilder();
            foreach (MelonPreferences_Category category in Categories)
            {
                text.AppendLine($"[{category.Identifier}]");
                foreach (MelonPreferences_Entry entry in category.Entries)
                {
                    if (!(entry.DontSaveDefault && entry.HoldsDefault))
                    {
                        text.AppendLine($"{entry.Identifier} = {Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture)}");
                    }
                }
                text.AppendLine();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, text.ToString());
        }

        /// <summary>The saved values of one category, by identifier.</summary>
        private static Dictionary<string, string> ReadSection(string identifier)
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(FilePath))
            {
                return values;
            }
            string section = null;
            foreach (string raw in File.ReadAllLines(FilePath))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (section == identifier && equals > 0)
                {
                    values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            return values;
        }
    }

    public sealed class MelonPreferences_Category
    {
        private readonly Dictionary<string, string> _saved;

        internal MelonPreferences_Category(string identifier, string displayName, bool isHidden, Dictionary<string, string> saved)
        {
            Identifier = identifier;
            DisplayName = displayName;
            IsHidden = isHidden;
            _saved = saved;
        }

        public string Identifier { get; }
        public string DisplayName { get; }
        public bool IsHidden { get; }
        public List<MelonPreferences_Entry> Entries { get; } = new();

        /// <summary>Creates an entry at its default value, or at the saved value when the file holds one.</summary>
        public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value, string display_name = null,
            string description = null, bool is_hidden = false, bool dont_save_default = false)
        {
            var entry = new MelonPreferences_Entry<T>(identifier, default_value)
            {
                DisplayName = display_name,
                Description = description,
                IsHidden = is_hidden,
                DontSaveDefault = dont_save_default,
            };
            if (_saved.TryGetValue(identifier, out string text))
            {
                try
                {
                    entry.Value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
                }
                catch (Exception ex)
                {
                    MelonLogger.Warning($"{Identifier}.{identifier} : {ex.Message}");
                }
            }
            Entries.Add(entry);
            return entry;
        }
    }

    public abstract class MelonPreferences_Entry
    {
        public string Identifier { get; protected init; }
        public string DisplayName { get; init; }
        public string Description { get; init; }
        public bool IsHidden { get; init; }
        internal bool DontSaveDefault { get; init; }
        internal abstract bool HoldsDefault { get; }

        public abstract object BoxedValue { get; set; }
        public abstract void ResetToDefault();
        public abstract Type GetReflectedType();
    }

    public sealed class MelonPreferences_Entry<T> : MelonPreferences_Entry
    {
        private readonly T _default;

        internal MelonPreferences_Entry(string identifier, T defaultValue)
        {
            Identifier = identifier;
            _default = defaultValue;
            Value = defaultValue;
        }

        public T Value { get; set; }
        internal override bool HoldsDefault => EqualityComparer<T>.Default.Equals(Value, _default);

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }

        public override void ResetToDefault() => Value = _default;
        public override Type GetReflectedType() => typeof(T);
    }
}

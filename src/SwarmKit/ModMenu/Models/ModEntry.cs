/*
 * Describes one loaded mod for the list: its identity text, the optional melon behind it, and the
 * preference categories from which its shown setting count is derived.
 */
using System.Collections.Generic;
using System.Linq;
using MelonLoader;

namespace SwarmKit.ModMenu.Models
{
    /// <summary>Mod charge : melon ou mod Core, avec sa fiche de parametres.</summary>
    public sealed class ModEntry
    {
        public string Name { get; init; } = "";
        public string Author { get; init; } = "";
        public string Version { get; init; } = "";
        public string FileName { get; init; } = "";
        public MelonBase? Melon { get; init; }
        public List<MelonPreferences_Category> Categories { get; } = new();
        /// <summary>
        /// Hidden entries are not counted, and a mod with no categories counts zero.
        /// </summary>
        public int SettingCount => Categories.Sum(c => c.Entries.Count(e => !e.IsHidden));
        public override string ToString() => Name;
    }
}

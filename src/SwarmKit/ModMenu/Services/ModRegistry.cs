/*
 * Assembles the menu's mod list from the registered MelonLoader mods and the global preference
 * categories. Build resets the option metadata cache, then asks CategoriesOf for each mod's
 * categories and keeps a category only for the first mod that claims it, so registration order
 * decides ownership when two mods match the same one. The list is then sorted by name, and visible
 * categories nobody claimed go into one extra entry appended after the sort, so that entry always
 * comes last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MelonLoader;
using SwarmKit.ModMenu.Models;
using SwarmKit.Services;

namespace SwarmKit.ModMenu.Services
{
    /// <summary>
    /// Builds the list of mods shown by the menu, grouped by mod.
    ///
    /// Categories are taken from MelonPreferences.Categories. A category belongs
    /// to a mod when the mod holds it in one of its fields or properties; the
    /// remaining ones are matched by name against the mod's name and namespace.
    /// Categories no mod claims are gathered under one extra entry.
    /// </summary>
    public static class ModRegistry
    {
        public static List<ModEntry> Build()
        {
            ModOptionAttributes.Invalidate();
            var mods = new List<ModEntry>();
            var claimed = new HashSet<MelonPreferences_Category>();

            foreach (MelonBase melon in SafeMelons())
            {
                // Missing Info falls back to the type name and "?" for author and version, so
                // every mod still gets a row.
                var mod = new ModEntry
                {
                    Name     = melon.Info?.Name    ?? melon.GetType().Name,
                    Author   = melon.Info?.Author  ?? "?",
                    Version  = melon.Info?.Version ?? "?",
                    FileName = SafeFileName(melon),
                    Melon    = melon
                };
                foreach (MelonPreferences_Category category in CategoriesOf(melon))
                {
                    // HashSet.Add returns false for a category already taken by an earlier mod,
                    // which keeps a category from appearing under two mods.
                    if (claimed.Add(category)) mod.Categories.Add(category);
                }
                mods.Add(mod);
            }

            // Ordinal, case-insensitive order: "alpha" sorts before "Beta" whatever the player's
            // culture.
            mods.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));

            // Hidden categories are never gathered here, though a hidden one held in a mod's field
            // or property is still listed under that mod.
            List<MelonPreferences_Category> unclaimed = SafeCategories()
                .Where(c => !claimed.Contains(c) && !c.IsHidden).ToList();
            if (unclaimed.Count > 0)
            {
                var orphan = new ModEntry
                {
                    Name     = ModText.Pick("Autres réglages", "Other settings"),
                    Author   = "—",
                    Version  = "",
                    FileName = "MelonPreferences.cfg"
                };
                orphan.Categories.AddRange(unclaimed);
                mods.Add(orphan);
            }

            return mods;
        }

        /// <summary>
        /// Categories belonging to one mod: those its fields and properties hold,
        /// plus the ones whose identifier matches its name or namespace.
        /// </summary>
        private static IEnumerable<MelonPreferences_Category> CategoriesOf(MelonBase melon)
        {
            var own = new List<MelonPreferences_Category>();
            Type melonType = melon.GetType();
            const BindingFlags members = BindingFlags.Instance | BindingFlags.Static
                                       | BindingFlags.Public | BindingFlags.NonPublic;
            try
            {
                foreach (FieldInfo field in melonType.GetFields(members))
                {
                    // The field type must be exactly the category type; a field typed as a
                    // subclass or as object is not read.
                    if (field.FieldType != typeof(MelonPreferences_Category)) continue;
                    // Static fields are read without an owner, and a null value is skipped by the
                    // pattern.
                    if (field.GetValue(field.IsStatic ? null : melon) is MelonPreferences_Category category)
                        own.Add(category);
                }
                foreach (PropertyInfo property in melonType.GetProperties(members))
                {
                    if (property.PropertyType != typeof(MelonPreferences_Category)
                        || property.GetIndexParameters().Length > 0 || !property.CanRead) continue;
                    try
                    {
                        MethodInfo getter = property.GetMethod;
                        if (getter == null) continue;
                        // Staticness is taken from the getter; a getter that throws only skips
                        // that property through the inner catch, while a failure elsewhere ends
                        // reflection for the whole mod and is logged.
                        if (property.GetValue(getter.IsStatic ? null : melon)
                            is MelonPreferences_Category category)
                            own.Add(category);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                SwarmKitLog.Debug($"Réflexion sur {melonType.Name} : {ex.Message}");
            }

            // Categories whose identifier starts with the mod's name or namespace,
            // or is a prefix of it, compared without punctuation.
            foreach (string candidate in new[] { melon.Info?.Name, melonType.Namespace })
            {
                if (string.IsNullOrWhiteSpace(candidate)) continue;
                string name = Compact(candidate);
                foreach (MelonPreferences_Category category in SafeCategories())
                {
                    if (own.Contains(category) || category.IsHidden) continue;
                    string id = Compact(category.Identifier ?? "");
                    // Identifiers of two characters or fewer after compaction are never matched by
                    // name. Example: with the mod name "Swarm Kit" compacted to "SwarmKit",
                    // "SwarmKit_Menu" matches by prefix and "Swarm" matches because it is a prefix
                    // of the name.
                    if (id.Length > 2 && (id.StartsWith(name, StringComparison.OrdinalIgnoreCase)
                        || name.StartsWith(id, StringComparison.OrdinalIgnoreCase)))
                        own.Add(category);
                }
            }

            // A category held by both a field and a property is added twice above; Distinct leaves
            // one of each.
            return own.Distinct();
        }

        /// <summary>
        /// Keeps letters and digits only, so "My.Mod-Settings" becomes "MyModSettings".
        /// </summary>
        private static string Compact(string value)
            => new string(value.Where(char.IsLetterOrDigit).ToArray());

        private static IEnumerable<MelonBase> SafeMelons()
        {
            try
            {
                return MelonBase.RegisteredMelons.Where(m => m != null).ToList();
            }
            catch (Exception ex)
            {
                SwarmKitLog.Error("Énumération des mods", ex);
                return Array.Empty<MelonBase>();
            }
        }

        private static IEnumerable<MelonPreferences_Category> SafeCategories()
        {
            try
            {
                return MelonPreferences.Categories.Where(c => c != null).ToList();
            }
            catch (Exception ex)
            {
                SwarmKitLog.Error("Énumération des catégories de préférences", ex);
                return Array.Empty<MelonPreferences_Category>();
            }
        }

        private static string SafeFileName(MelonBase melon)
        {
            try
            {
                string location = melon.MelonAssembly?.Location;
                // Only the file name is kept, and a missing location or any failure shows a dash.
                return string.IsNullOrEmpty(location) ? "—" : Path.GetFileName(location);
            }
            catch
            {
                return "—";
            }
        }
    }
}

/*
 * Builds I2 localisation term keys for mod categories, groups and options, and turns those terms
 * or inline French and English pairs into text, falling back instead of throwing when localisation
 * fails.
 */
using System;
using Il2CppI2.Loc;
using SwarmKit.Data.Services;
using SwarmKit.Services;

namespace SwarmKit.ModMenu.Services
{
    /// <summary>
    /// Texts the mods expose through I2 terms, resolved against the game's
    /// current language, with a fallback when no usable translation exists.
    /// </summary>
    internal static class ModText
    {
        /// <summary>Term of a mod category's own name.</summary>
        public static string CategoryTerm(string categoryId)
            => $"Mods/{categoryId}/Name";

        /// <summary>Term of one subdivision heading of a mod's options.</summary>
        public static string GroupTerm(string categoryId, string group)
            => $"Mods/{categoryId}/Group/{group}";

        /// <summary>Term of one option's label.</summary>
        public static string EntryNameTerm(string categoryId, string entryId)
            => $"Mods/{categoryId}/{entryId}/Name";

        /// <summary>Term of one option's tooltip.</summary>
        public static string EntryDescriptionTerm(string categoryId, string entryId)
            => $"Mods/{categoryId}/{entryId}/Description";

        /// <summary>
        /// Picks between an inline French and English text through the shared
        /// localisation helper; English when the helper is unavailable.
        /// </summary>
        public static string Pick(string french, string english)
        {
            try
            {
                // Arguments are passed English first, the reverse of this method's own parameter
                // order; any exception from the helper yields the English text.
                return LocalizedTexts.Pick(english, french);
            }
            catch
            {
                return english;
            }
        }

        /// <summary>
        /// The term's text in the current language, or the fallback when none is
        /// registered or none is usable.
        /// </summary>
        public static string Resolve(string term, string fallback)
        {
            try
            {
                // A translation that is empty or whitespace counts as missing, so a term
                // registered without text for the current language shows the fallback; for
                // example, CategoryTerm("Foo") asks for "Mods/Foo/Name".
                if (LocalizationManager.TryGetTranslation(term, out string text)
                    && !string.IsNullOrWhiteSpace(text))
                    return text;
            }
            catch (Exception ex)
            {
                // Lookup failures are logged only at debug level and then fall through to the
                // fallback, like a missing term.
                SwarmKitLog.Debug($"Terme '{term}' : {ex.Message}");
            }
            return fallback;
        }
    }
}

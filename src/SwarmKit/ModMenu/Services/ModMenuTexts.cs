/*
 * Provides the French and English texts for the Mods screen's two settings and passes them to the
 * shared PreferenceTexts registration, with "Mods screen" as the page name outside French.
 */
using System.Collections.Generic;
using MelonLoader;
using SwarmKit.UI.Services;

namespace SwarmKit.ModMenu.Services
{
    /// <summary>Traductions des paramètres de SwarmKit.ModMenu.</summary>
    internal static class ModMenuTexts
    {
        /// <summary>
        /// Inscrit les libellés de l'écran Mods (anglais pour les langues autres que le français).
        /// </summary>
        public static void Register(MelonPreferences_Category category)
        {
            // No groups are passed, so the page gets only its name and the two settings' terms.
            global::PreferenceTexts.Register(category, english: "Mods screen", Entries);
        }

        /// <summary>
        /// Nom français, nom anglais et description anglaise de chaque paramètre.
        /// </summary>
        private static readonly Dictionary<string, (string French, string English, string Description)> Entries = new()
        {
            ["OpenWithF9"] = ("Ouvrir avec F9", "Open with F9", "Open the Mods screen with the F9 key, in addition to the button."),
            ["ButtonAlwaysVisible"] = ("Bouton toujours visible", "Button always visible",
                "Always show the « Mods » button. By default it only appears with the main menu."),
        };
    }
}

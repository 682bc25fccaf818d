/*
 * Picks between an English and a French text after the game's current I2 language.
 */
using Il2CppI2.Loc;

namespace SwarmKit.Data.Services
{
    /// <summary>Textes fixes des mods en français ou en anglais, selon la langue du jeu.</summary>
    public static class LocalizedTexts
    {
        /// <summary>Le texte français quand le jeu est en français, l'anglais sinon.</summary>
        public static string Pick(string english, string french)
            => LocalizationManager.CurrentLanguage == "French" ? french : english;
    }
}

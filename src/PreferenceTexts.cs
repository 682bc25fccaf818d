/*
 * Adds a mod page's terms to the first I2 Localization source, under keys built from "Mods/" plus
 * the category identifier. Register writes group labels first, then each listed entry's name and
 * description, and the page name last. The page name is also the marker checked at the start, so a
 * completed category is never written twice, while a run interrupted by an exception is retried in
 * full on the next call. Add fills one term for every language. Exceptions are logged as warnings,
 * not thrown.
 */
using System;
using System.Collections.Generic;
using Il2CppI2.Loc;
using MelonLoader;

/// <summary>
/// Inscrit dans la source de localisation du jeu les termes de la page d'un mod :
/// son nom, ses groupes et le nom et la description de chacun de ses paramètres
/// (clefs <c>Mods/</c> + identifiant de la catégorie).
/// </summary>
internal static class PreferenceTexts
{
    /// <param name="category">Catégorie du mod (<c>MelonPreferences.CreateCategory</c>).</param>
    /// <param name="english">Nom de la page dans les langues autres que le français.</param>
    /// <param name="entries">Nom français, nom et description dans les autres langues, par paramètre.</param>
    /// <param name="groups">Nom français et libellé dans les autres langues, par groupe.</param>
    public static void Register(MelonPreferences_Category category, string english,
        IReadOnlyDictionary<string, (string French, string English, string Description)> entries,
        IReadOnlyDictionary<string, string> groups = null)
    {
        try
        {
            Il2CppSystem.Collections.Generic.List<LanguageSourceData> sources = LocalizationManager.Sources;
            if (sources == null || sources.Count == 0)
            {
                // With no loaded source there is nowhere to write, so it returns quietly and a
                // later call can still register.
                return;
            }
            LanguageSourceData source = sources[0];
            string prefix = "Mods/" + category.Identifier;
            if (source.ContainsTerm(prefix + "/Name"))
            {
                return;
            }

            // Groupes : nom français (clef) et libellé des autres langues.
            foreach (KeyValuePair<string, string> group in groups ?? new Dictionary<string, string>())
            {
                (string french, string other) = group;
                // The group key is the French name itself, so two groups with the same French name
                // share one term.
                Add(prefix + "/Group/" + french, french, other, source);
            }

            // Paramètres : nom · description.
            foreach (MelonPreferences_Entry entry in category.Entries)
            {
                // Entries without text in the dictionary get no terms at all.
                if (!entries.TryGetValue(entry.Identifier, out (string French, string English, string Description) text))
                {
                    continue;
                }
                Add(prefix + "/" + entry.Identifier + "/Name", text.French, text.English, source);
                // The French description is the entry's own description (empty if null); other
                // languages get the dictionary's description.
                Add(prefix + "/" + entry.Identifier + "/Description", entry.Description ?? "", text.Description, source);
            }

            // Written last because this term's presence is what the early return tests.
            Add(prefix + "/Name", category.DisplayName ?? category.Identifier, english, source);
        }
        catch (Exception ex)
        {
            MelonLogger.Warning($"Traductions de '{category.Identifier}' : {ex.Message}");
        }
    }

    /// <summary>Ajoute le terme s'il manque : texte français pour le français, l'autre texte pour les autres langues.</summary>
    private static void Add(string term, string french, string other, LanguageSourceData source)
    {
        // Skipping existing terms leaves current translations untouched and lets an interrupted
        // registration be repeated.
        if (source.ContainsTerm(term))
        {
            return;
        }
        TermData data = source.AddTerm(term);
        Il2CppSystem.Collections.Generic.List<LanguageData> languages = source.mLanguages;
        for (int i = 0; i < languages.Count; i++)
        {
            // Matching is on the exact language name "French"; with English, French and German,
            // only French gets the French text and the other two get the other text.
            data.SetTranslation(i, languages[i].Name == "French" ? french : other);
        }
    }
}

/*
 * Stand-in for the game's I2 Localization (Il2CppI2.Loc) and the IL2CPP list it hands out
 * (Il2CppSystem.Collections.Generic): language sources holding their languages and terms, each term
 * with a translation per language, and the current language that picks a term's text.
 */
using System.Collections.Generic;

namespace Il2CppSystem.Collections.Generic
{
    public sealed class List<T> : System.Collections.Generic.List<T>
    {
    }
}

namespace Il2CppI2.Loc
{
    public static class LocalizationManager
    {
        public static Il2CppSystem.Collections.Generic.List<LanguageSourceData> Sources { get; } = new();
        public static string CurrentLanguage { get; set; } = "English";

        /// <summary>The term's text in the current language, from the first source that holds the term.</summary>
        public static bool TryGetTranslation(string Term, out string Translation)
        {
            foreach (LanguageSourceData source in Sources)
            {
                int language = source.mLanguages.FindIndex(l => l.Name == CurrentLanguage);
                if (source.Terms.TryGetValue(Term, out TermData data) && language >= 0)
                {
                    Translation = data.Translation(language);
                    return Translation != null;
                }
            }
            Translation = null;
            return false;
        }
    }

    public sealed class LanguageSourceData
    {
        public Il2CppSystem.Collections.Generic.List<LanguageData> mLanguages = new();
        internal readonly Dictionary<string, TermData> Terms = new();

        public bool ContainsTerm(string term) => Terms.ContainsKey(term);
        public TermData AddTerm(string term) => Terms[term] = new TermData();
    }

    public sealed class TermData
    {
        private readonly Dictionary<int, string> _languages = new();

        public void SetTranslation(int language, string translation) => _languages[language] = translation;
        internal string Translation(int language) => _languages.TryGetValue(language, out string text) ? text : null;
    }

    public sealed class LanguageData
    {
        public string Name;
    }
}

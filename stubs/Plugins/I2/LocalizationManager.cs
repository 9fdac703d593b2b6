// Stand-in for the I2 Localization plug-in: the manager of the loaded language sources.
using System.Collections.Generic;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static List<LanguageSource> Sources = new List<LanguageSource>();

        // The game's own addition: set once the main language source from the bundle is loaded.
        public static bool postIntroSourceLoaded;

        // The player's prefs key that keeps the language that was set.
        private const string LanguageKey = "I2 Language";

        /// <summary>
        /// The language the translations are read in. It is kept in the player's prefs, so the next
        /// start of the game reads in it too; until one is set it is the first language of the loaded
        /// sources.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                string language = UnityEngine.PlayerPrefs.GetString(LanguageKey);
                List<string> languages = GetAllLanguages();
                return languages.Count > 0 && !languages.Contains(language) ? languages[0] : language;
            }
            set
            {
                UnityEngine.PlayerPrefs.SetString(LanguageKey, value);
            }
        }

        /// <summary>
        /// Sets the current language by its code; a code that no loaded source has changes nothing.
        /// </summary>
        public static string CurrentLanguageCode
        {
            set
            {
                foreach (LanguageSource source in Sources)
                {
                    LanguageData language = source != null ? source.mLanguages.Find(x => x.Code == value) : null;
                    if (language != null)
                    {
                        CurrentLanguage = language.Name;
                        return;
                    }
                }
            }
        }

        public static void AddSource(LanguageSource source)
        {
            if (source != null && !Sources.Contains(source))
            {
                Sources.Add(source);
            }
        }

        public static void RemoveSource(LanguageSource source)
        {
            Sources.Remove(source);
        }

        /// <summary>
        /// Drops the sources whose objects were destroyed.
        /// </summary>
        public static void UpdateSources()
        {
            Sources.RemoveAll(source => source == null);
        }

        /// <summary>
        /// The term's text in the current language from the first source that has it, else null.
        /// </summary>
        public static string GetTranslation(string term)
        {
            string language = CurrentLanguage;
            foreach (LanguageSource source in Sources)
            {
                string translation = source != null ? source.GetTranslation(term, language) : null;
                if (translation != null)
                {
                    return translation;
                }
            }
            return null;
        }

        public static List<string> GetAllLanguages()
        {
            List<string> languages = new List<string>();
            foreach (LanguageSource source in Sources)
            {
                if (source == null)
                {
                    continue;
                }
                foreach (LanguageData language in source.mLanguages)
                {
                    if (!languages.Contains(language.Name))
                    {
                        languages.Add(language.Name);
                    }
                }
            }
            return languages;
        }
    }
}

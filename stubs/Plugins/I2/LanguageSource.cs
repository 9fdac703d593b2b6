// Stand-in for the I2 Localization plug-in: a component holding terms and their translations.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSource : MonoBehaviour
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();

        /// <summary>
        /// The term's text in the language, or null when this source lacks the term, the language
        /// or a text for it.
        /// </summary>
        public string GetTranslation(string term, string language)
        {
            int index = mLanguages.FindIndex(x => x.Name == language);
            TermData data = mTerms.Find(x => x.Term == term);
            if (index < 0 || data == null || data.Languages == null || index >= data.Languages.Length)
            {
                return null;
            }
            return string.IsNullOrEmpty(data.Languages[index]) ? null : data.Languages[index];
        }
    }

    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    public class TermData
    {
        public string Term;
        // One text per language, in the order of the source's mLanguages.
        public string[] Languages;
    }
}

// Stand-in for I2 Localization's I2.Loc.LocalizationManager (library not rebuilt): languages and
// terms come from the data file Resources/I2Languages.json, read through Resources.Load<TextAsset>:
// {"languages":["English", ...], "terms": {"Term/Name": ["English text", ...]}}.
// A missing term translates to string.Empty (ScriptLocalization.Get then shows "#Term#").
// The language starts as the choice saved under PlayerPrefs "CurrentLanguage", else the first language.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static List<string> languages;
        private static Dictionary<string, string[]> terms;
        private static string currentLanguage;

        public static string CurrentLanguage
        {
            get { Load(); return currentLanguage; }
            // Sets the language for this run only. I2's setter also remembers the choice for later
            // runs and relocalizes every Localize component at once.
            set
            {
                Load();
                string found = FindLanguage(value, true);
                if (found != null) currentLanguage = found;
            }
        }

        /// <summary>
        /// SkipDisabled is not read, so every language in the data file is returned; when it is
        /// true, I2 leaves out languages disabled in its sources.
        /// </summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            Load();
            return new List<string>(languages);
        }

        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true)
        {
            if (Initialize) Load();
            return languages != null && FindLanguage(Language, AllowDiscartingRegion) != null;
        }

        /// <summary>
        /// FixForRTL and maxLineLengthForRTL are not read, so right-to-left text comes back as
        /// stored. When FixForRTL is true, I2 reshapes it for right-to-left languages such as
        /// Arabic and Hebrew.
        /// </summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0)
        {
            string translation;
            return TryGetTermTranslation(Term, out translation) ? translation : string.Empty;
        }

        public static bool TryGetTermTranslation(string Term, out string Translation)
        {
            Load();
            Translation = string.Empty;
            string[] texts;
            if (Term == null || !terms.TryGetValue(Term, out texts)) return false;
            int index = languages.IndexOf(currentLanguage);
            if (index < 0 || index >= texts.Length || string.IsNullOrEmpty(texts[index])) return false;
            Translation = texts[index];
            return true;
        }

        // Stand-in only: forget the loaded data and language, so that the next call reads the data
        // file and PlayerPrefs again (tests call it after EngineLoop.Reset).
        public static void Reload()
        {
            languages = null;
            terms = null;
            currentLanguage = null;
        }

        private static string FindLanguage(string name, bool discardRegion)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (string l in languages)
                if (string.Equals(l, name, StringComparison.OrdinalIgnoreCase)) return l;
            if (discardRegion)
            {
                string bare = StripRegion(name);
                foreach (string l in languages)
                    if (string.Equals(StripRegion(l), bare, StringComparison.OrdinalIgnoreCase)) return l;
            }
            return null;
        }

        private static string StripRegion(string name)
        {
            int i = name.IndexOf('(');
            return (i > 0 ? name.Substring(0, i) : name).Trim();
        }

        private static void Load()
        {
            if (languages != null) return;
            languages = new List<string>();
            terms = new Dictionary<string, string[]>();
            TextAsset data = Resources.Load<TextAsset>("I2Languages");
            if (data != null && !string.IsNullOrEmpty(data.text))
            {
                try
                {
                    using JsonDocument doc = JsonDocument.Parse(data.text, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                    JsonElement root = doc.RootElement;
                    if (root.TryGetProperty("languages", out JsonElement langs))
                        foreach (JsonElement l in langs.EnumerateArray()) languages.Add(l.GetString());
                    if (root.TryGetProperty("terms", out JsonElement list))
                        foreach (JsonProperty term in list.EnumerateObject())
                        {
                            var texts = new List<string>();
                            foreach (JsonElement t in term.Value.EnumerateArray())
                                texts.Add(t.ValueKind == JsonValueKind.String ? t.GetString() : string.Empty);
                            terms[term.Name] = texts.ToArray();
                        }
                }
                catch (Exception e)
                {
                    Debug.LogError("I2Languages: cannot read the terms file: " + e.Message);
                }
            }
            string saved = PlayerPrefs.GetString("CurrentLanguage", string.Empty);
            currentLanguage = FindLanguage(saved, true) ?? (languages.Count > 0 ? languages[0] : string.Empty);
        }
    }
}

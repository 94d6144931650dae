using System.Collections.Generic;
using System.Text.RegularExpressions;
using MiniJson;
using UnityEngine;

/// <summary>
/// Replaces bad words in a text. The words come from Resources "Currency/ProfanityWords"
/// ({"words": [...]}) and are found in any letter case, also inside longer words.
/// </summary>
public static class ProfanityFilter
{
    static Regex pattern;

    public static string Filter(string text, string replacement)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return GetPattern().Replace(text, replacement);
    }

    static Regex GetPattern()
    {
        if (pattern == null)
        {
            var words = new List<string>();
            var data = Resources.Load<TextAsset>("Currency/ProfanityWords");
            var json = data != null ? Json.Deserialize(data.text) as Dictionary<string, object> : null;
            if (json != null)
            {
                foreach (var word in (List<object>)json["words"])
                {
                    words.Add(Regex.Escape((string)word));
                }
            }
            // With no words, the pattern matches nothing.
            pattern = new Regex(words.Count > 0 ? string.Join("|", words) : "(?!)", RegexOptions.IgnoreCase);
        }
        return pattern;
    }
}

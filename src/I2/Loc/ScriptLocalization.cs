/*
 * Wrappers over LocalizationManager that fetch term translations, mark untranslated terms and
 * capitalise the first letter of a translation.
 */
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get(string Term)
		{
			string Translation = Get(Term, false, 0);

			// An empty translation is shown as the term wrapped in hashes, so a missing
			// "Menu/Play" reads "#Menu/Play#".
			return !Translation.Equals(string.Empty) ? Translation : string.Format("#{0}#", Term);
		}

		public static string Get(string Term, bool FixForRTL)
		{
			return Get(Term, FixForRTL, 0);
		}

		public static string Get(string Term, bool FixForRTL, int maxLineLengthForRTL)
		{
			return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL);
		}

		public static string GetFirstCapital(string s)
		{
			// Goes through Get(s), so an untranslated term keeps its leading '#' and is returned
			// unchanged.
			string loc = ScriptLocalization.Get(s);

			char firstLetter = loc.First();

			return firstLetter.ToString().ToUpper() + loc.Substring(1);
		}

		public static bool IsLocalized (string s)
		{
			string translation = string.Empty;
			return LocalizationManager.TryGetTermTranslation(s, out translation);
		}
	}
}

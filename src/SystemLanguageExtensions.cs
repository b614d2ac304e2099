/*
 * Maps Unity's SystemLanguage values to two-letter ISO 639-1 codes, the form that Localization
 * uses as top-level keys in its locale file.
 */
using UnityEngine;

public static class SystemLanguageExtensions {
	/// <summary>
	/// Localization.changeLanguage(SystemLanguage) calls this and then looks the code up in the
	/// locale data, so every code returned here must match a key in that file, or that call falls
	/// back to English.
	/// </summary>
	public static string asLanguageCode(this SystemLanguage source) {
		
		switch(source) {
			case SystemLanguage.Afrikaans:
				return "af";
				
			case SystemLanguage.Arabic:
				return "ar";
				
			case SystemLanguage.Basque:
				return "eu";
				
			case SystemLanguage.Belarusian:
				return "be";
				
			case SystemLanguage.Bulgarian:
				return "bg";
				
			case SystemLanguage.Catalan:
				return "ca";
				
			// All Chinese variants share one code, so this mapping cannot tell simplified text
			// from traditional.
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				return "zh";
				
			case SystemLanguage.Czech:
				return "cs";
				
			case SystemLanguage.Danish:
				return "da";
				
			case SystemLanguage.Dutch:
				return "nl";
				
			case SystemLanguage.English:
				return "en";
				
			case SystemLanguage.Estonian:
				return "et";
				
			case SystemLanguage.Faroese:
				return "fo";
				
			case SystemLanguage.Finnish:
				return "fi";
				
			case SystemLanguage.French:
				return "fr";
				
			case SystemLanguage.German:
				return "de";
				
			case SystemLanguage.Greek:
				return "el";
				
			case SystemLanguage.Hebrew:
				return "he";
				
			case SystemLanguage.Hungarian:
				return "hu";
				
			case SystemLanguage.Icelandic:
				return "is";
				
			case SystemLanguage.Indonesian:
				return "id";
				
			case SystemLanguage.Italian:
				return "it";
				
			case SystemLanguage.Japanese:
				return "ja";
				
			case SystemLanguage.Korean:
				return "ko";
				
			case SystemLanguage.Latvian:
				return "lv";
				
			case SystemLanguage.Lithuanian:
				return "lt";
				
			// Norwegian gets the general code "no" rather than a code for a single written form.
			case SystemLanguage.Norwegian:
				return "no";
				
			case SystemLanguage.Polish:
				return "pl";
				
			case SystemLanguage.Portuguese:
				return "pt";
				
			case SystemLanguage.Romanian:
				return "ro";
				
			case SystemLanguage.Russian:
				return "ru";
				
			// SerboCroatian maps to the Croatian code.
			case SystemLanguage.SerboCroatian:
				return "hr";
				
			case SystemLanguage.Slovak:
				return "sk";
				
			case SystemLanguage.Slovenian:
				return "sl";
				
			case SystemLanguage.Spanish:
				return "es";
				
			case SystemLanguage.Swedish:
				return "sv";
				
			case SystemLanguage.Thai:
				return "th";
				
			case SystemLanguage.Turkish:
				return "tr";
				
			case SystemLanguage.Ukrainian:
				return "uk";
				
			case SystemLanguage.Vietnamese:
				return "vi";
				
			// Unknown, and any enum value without its own case here, falls back to English.
			case SystemLanguage.Unknown:
			default:
				return "en";
		}
	
	}
}

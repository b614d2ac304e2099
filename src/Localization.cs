/*
 * Loads a JSON table of per-language string maps and translates text marked with @ at both ends.
 * Start parses the attached asset, takes the language from a "-locale" command-line argument or
 * otherwise from language.cfg in streaming assets, and can then rewrite every matching UI Text.
 * The parsed data and the current language map are static, so localize and changeLanguage can be
 * called from any code, but changeLanguage needs Start to have parsed the data first.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.IO;

public class Localization : MonoBehaviour {
	public TextAsset localesJSON;

	/// <summary>
	/// The whole parsed file, with language codes as its top-level keys.
	/// </summary>
	private static JSONNode data;

	private static JSONNode currentLanguageMap;

	private static string _currentLanguage = "en";

	public bool autoConvertSpecialStrings = true;

	public static string currentLanguage {
		get {
			return _currentLanguage;
		}
	}

	private static string specialStringCharacter = "@";
	
	void Start() {
		if(localesJSON == null) {
			Debug.LogWarning("[error/warning] Localization not possible, because no file is attached!");
			return;
		}
		
		prepareHashMap();

		string languageCode = string.Empty;

		string pathLanguageCfgOutofBuild = Path.Combine(Application.streamingAssetsPath, "language.cfg");

		// The file text is trimmed, not lowercased.
		if(File.Exists(pathLanguageCfgOutofBuild)) { //out of build
			languageCode = File.ReadAllText(pathLanguageCfgOutofBuild).Trim();
		}

		string[] args = System.Environment.GetCommandLineArgs();

		// The flag must be the first argument and the language code the second; any other position
		// is ignored.
		bool isLoadedWithCommandLineArgLocale = args.Length >= 3 && args[1] == "-locale" && !string.IsNullOrEmpty(args[2]);
		
		if(isLoadedWithCommandLineArgLocale) { //in build and with command line arg
			
				changeLanguage(args[2].ToLower());
				
		}
		else { //take what was in the streaming assets
			// When no cfg file exists, languageCode is still empty here and is passed on as is.
			changeLanguage(languageCode);
		}

		if(autoConvertSpecialStrings) {
			convertSpecialStrings();
		}
	}

	private void prepareHashMap() {
		data = JSON.Parse(localesJSON.text);
		currentLanguageMap = data["en"];
	}

	private void convertSpecialStrings() {
		// FindObjectsOfTypeAll also returns inactive objects, so hidden UI text is converted too.
		Text[] textObjects = (Text[])Resources.FindObjectsOfTypeAll(typeof(Text));
		foreach(Text textObject in textObjects) {
			if(isSpecialString(textObject.text)) {
				textObject.text = localize(textObject.text);
			}			
		}
	}

	public static bool isSpecialString(string text) {
		return text.StartsWith(specialStringCharacter) && text.EndsWith(specialStringCharacter);
	}
	
	public static string localize(string key) {
		
		// Every @ is removed before lookup, so "@title@" looks up "title"; a miss in the current
		// language falls back to English, and a miss there returns the key unchanged, markers
		// included.
		if(currentLanguageMap == null || !currentLanguageMap.Has(key.Replace(specialStringCharacter, string.Empty))) { //if the current language itself does not contain the key
			if(data == null || !data.Has("en") || !data["en"].Has(key.Replace(specialStringCharacter, string.Empty))) { //and if english does not have it either
				return key;
			}
			else { //english has it. return the english string
			return data["en"][key.Replace(specialStringCharacter, string.Empty)];
			}
		}
		
		string localeString = currentLanguageMap[key.Replace(specialStringCharacter, string.Empty)];

		if(localeString == null) {
			return key;
		}
		
		// A value that is itself wrapped in markers is treated as another key and resolved again,
		// so one entry can point to another.
		if(localeString.Length > 0 && localeString[0] == specialStringCharacter[0] && localeString[localeString.Length - 1] == specialStringCharacter[0]) {
			return localize(localeString);
		}
		
		return localeString;
	}

	public static void changeLanguage(SystemLanguage language) {
		changeLanguage(language.asLanguageCode());
	}

	public static void changeLanguage(string localeKey) {
		// An unknown locale logs an error and switches to English.
		if(data[localeKey] == null) {
			Debug.LogError("[error] the locale '" + localeKey + "' was not added to locales.json! Defaulting to 'en'");
			localeKey = "en";
		}
		_currentLanguage = localeKey;
		currentLanguageMap = data[localeKey];
	}

}

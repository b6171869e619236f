/*
 * Loads localisation text for one language from the server and resolves keys of the form
 * "#category.id". The language comes from an index into LanguageKeys, the last saved choice in
 * PlayerPrefs, or the device language. After each response the thread culture is set from the key;
 * on success the data is stored, the language saved, "locaLoaded" broadcast, LanguageKeys rebuilt
 * from the "languages" category and a tip cached. LanguageKeys stays null until a load succeeds,
 * so the index overload and CurrentLanguageIndex need a prior successful load.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using System.Threading;
using System.Globalization;
using System.Linq;

public class LocaManager : MonoBehaviour {

	/// <summary>
	/// Null until a load succeeds, then replaced by each later successful load.
	/// </summary>
	private LocaData loadedLocaData;
   
    public bool IsLocaLoaded {
        get { return loadedLocaData != null; }
    }
    public List<String> LanguageKeys { get; private set; }
    public string CurrentLanguage { get; private set; }
    /// <summary>
    /// -1 when CurrentLanguage is not in the list.
    /// </summary>
    public int CurrentLanguageIndex {
        get { return LanguageKeys.IndexOf(CurrentLanguage); }
    }
    
    public IEnumerator LoadLocalisationCo(int id) {
        yield return StartCoroutine(LoadLocalisationCo(LanguageKeys[id]));
    }
    
    public IEnumerator LoadLocalisationCo() {
        // Written by the string overload after each successful load.
        string lastUsedLanguage = PlayerPrefs.GetString("language", string.Empty);
        if (!string.IsNullOrEmpty(lastUsedLanguage)) {
            yield return StartCoroutine(LoadLocalisationCo(lastUsedLanguage));
        } else {
            yield return StartCoroutine(LoadLocalisationCo(GetApplicationLang()));
        }
    }
    
    /// <summary>
    /// Only four system languages map to their own keys; every other language, English included,
    /// falls back to "en_GB".
    /// </summary>
    public static string GetApplicationLang() {
        switch (Application.systemLanguage) {
            case SystemLanguage.German:
                return "de_DE";
            case SystemLanguage.French:
                return "fr_FR";
            case SystemLanguage.Italian:
                return "it_IT";
            case SystemLanguage.Spanish:
                return "es_ES";
            default:
                return "en_GB";
        }
    }

    public IEnumerator LoadLocalisationCo(string languageKey) {

        // For "de_DE" the request path is "localisation/de_DE".
        ServerResponse response = new ServerResponse(this, "localisation/" + languageKey);

        // wait for designer data to be loaded
        yield return response.coroutine;

        Debug.Log("Finished Load Localisation " + languageKey);

        //Change Thread behaviour for correct formatting of numbers
        string cultureName = languageKey.Replace('_', '-');
        Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);

        if (response.status) {
            loadedLocaData = ServerController.DeserializeData<LocaData>(response.dataResponse);
            CurrentLanguage = languageKey;
            PlayerPrefs.SetString("language", CurrentLanguage);
            // Sent before LanguageKeys is rebuilt, so listeners reading LanguageKeys during the
            // broadcast see the previous list, or null on the first load.
            Messenger.Broadcast("locaLoaded");
            UpdateAvailableLanguages(loadedLocaData.categories["languages"].Keys.ToList());
            FetchNextTip();
        }

    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so with 5 tips the id is 1 to 4. Tips are
    /// keyed "1", "2" and so on, and the result is only stored under "nextTipCached".
    /// </summary>
    private void FetchNextTip (){
		
        Dictionary<string, string> tips = loadedLocaData.categories ["tips"];

        string tip = string.Empty;
		int tipId = UnityEngine.Random.Range (1, tips.Count);
		if (tips.TryGetValue (tipId.ToString(), out tip)) {
			PlayerPrefs.SetString ("nextTipCached", tip); //just save it - show it after next start, it might be too late now
		} else {
			Debug.LogWarning("Tip at index " + tipId + "can't be found");
			return;
		}	
	}

	/// <summary>
	/// Reads the "tips" entry keyed "initial"; returns an empty string when it is missing.
	/// </summary>
	public string GetInitialTip (){
        Dictionary<string, string> tips = loadedLocaData.categories ["tips"];

        string tip = string.Empty;
		if (tips.TryGetValue ("initial", out tip)) {
			return tip;
		} else {
			Debug.LogWarning("Initial tip can't be found");
            return string.Empty;
		}	
	}
    
    private void UpdateAvailableLanguages(List<String> newKeys) {
        // Copies the list so later changes to the caller's list do not affect it.
        LanguageKeys = new List<string>(newKeys);
    }

    /// <summary>
    /// Searches inactive children too and uses each matching object's name, "#" included, as the
    /// key.
    /// </summary>
    public void LocaliseObject(GameObject obj) {
        List<Text> texts = new List<Text>();
        texts.AddRange(obj.GetComponentsInChildren<Text>(true));
        texts = texts.FindAll(txt => txt.name.StartsWith("#"));
        foreach (Text textelement in texts){
			textelement.text = GetLocalisedString(textelement.name);
        }

        List<TextMeshProUGUI> tmpTexts = new List<TextMeshProUGUI>();
        tmpTexts.AddRange(obj.GetComponentsInChildren<TextMeshProUGUI>(true));
        tmpTexts = tmpTexts.FindAll(txt => txt.name.StartsWith("#"));
        foreach (TextMeshProUGUI textelement in tmpTexts){
			textelement.text = GetLocalisedString(textelement.name);
        }
    }

    public string GetLocalisedString(Producable good) {
        return GetLocalisedString("#" + good.category + "." + good.asset_id);
    }

    public string GetLocalisedString(BalancingBuilding building) {
        return GetLocalisedString("#" + building.category + "." + building.Asset_id);
    }

    public string GetLocalisedDescription(BalancingBuilding building)
    {
        return GetLocalisedString("#" + building.category + "." + building.Asset_id +GlobalNames.Localisation.description);
    }
    //Map Category+Prefix+Key to Localization Key, then call generic function.
    public string GetLocalisedString(string category, string key)
    {
        // With no category the key is "#" plus key, which resolves only if key itself holds a dot.
        string locaKey = "#";
        if (!string.IsNullOrEmpty(category))
        {
            locaKey += category + ".";
        }
        locaKey += key;

        return GetLocalisedString(locaKey);
    }

    /// <summary>
    /// The first character is dropped unchecked, the rest split on dots, and only parts 0 and 1 are
    /// used, so "#ui.ok" reads id "ok" in category "ui" and "#a.b.c" reads "b". Most misses return
    /// the key unchanged, a missing id returns "#" plus the id, and "%n" becomes a line break.
    /// </summary>
    public string GetLocalisedString(string localisationKey) {
        if (loadedLocaData == null || loadedLocaData.categories == null) {
          
            // Only logs; the lookup continues after this.
            Debug.LogWarning("Requested " + localisationKey+" but loca is null");
        }
        //LOCA KEYS START WITH a '#', remove it for better searching
        string keyWithoutPrefix  = localisationKey.Substring(1);
        string[] keyParts = keyWithoutPrefix.Split('.'); // 0 == Category, 1==ID
        if (keyParts.Length < 2) {
            Debug.LogWarning("Couldn't localise text \"" + localisationKey + "\"!");
            return localisationKey;
        }

        if (loadedLocaData == null) {
            Debug.LogWarning("Loca Data Not Loaded!");
            return localisationKey;
        }

        Dictionary<string, string> category;
        if (!loadedLocaData.categories.TryGetValue(keyParts[0], out category)) {
            Debug.LogWarning("Couldn't find localisation category \"" + keyParts[0] + "\"!");
            return localisationKey;
        }

        string localisedString;
        if (!category.TryGetValue(keyParts[1], out localisedString)) {
            Debug.LogWarning("Couldn't find localisation text for \"" + keyParts[1] + "\"!");
            return "#" + keyParts[1];
        }

        localisedString = localisedString.Replace("%n", Environment.NewLine);

        return localisedString;
    }

    /// <summary>
    /// Same lookup as GetLocalisedString, but every miss returns defaultValue and nothing is
    /// logged.
    /// </summary>
    public string GetLocalisedStringDefault(string localisationKey, string defaultValue)
    {
        //LOCA KEYS START WITH a '#', remove it for better searching
        string keyWithoutPrefix = localisationKey.Substring(1);
        string[] keyParts = keyWithoutPrefix.Split('.'); // 0 == Category, 1==ID
        if (keyParts.Length < 2)
        {
            return defaultValue;
        }

        Dictionary<string, string> category;
        if (!loadedLocaData.categories.TryGetValue(keyParts[0], out category))
        {
            return defaultValue;
        }

        string localisedString;
        if (!category.TryGetValue(keyParts[1], out localisedString))
        {
            return defaultValue;
        }

        localisedString = localisedString.Replace("%n", Environment.NewLine);

        return localisedString;

    }
}

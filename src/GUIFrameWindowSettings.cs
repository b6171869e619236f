/*
 * Settings window that mirrors the audio, push and language settings into its controls and writes
 * changes back. The toggles take their current values in Start before any listener is added, so
 * that first assignment writes nothing back. Each time the window is shown, the login and logout
 * buttons swap visibility according to the login type. Localize rebuilds the language options.
 * Picking a language reloads the localisation and then fetches new quests.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;

public class GUIFrameWindowSettings : GUIFrameWindow
{
	public Button loginButton;
	public Button logoutButton;

	public Dropdown languageDropdown;

	private Text facebookText;
	private Text mailText;

	public Toggle musicEnabled;
	public Toggle soundEnabled;
	public Toggle pushEnabled;

	public override void Awake()
	{
		base.Awake();
		loginButton.onClick.AddListener(LoginClicked);
		logoutButton.onClick.AddListener(LogoutClicked);
	}

	public override void Start()
	{
		base.Start();
		musicEnabled.isOn = GameMaster.Instance.AudioManager.MusicEnabled;
		soundEnabled.isOn = GameMaster.Instance.AudioManager.SoundEnabled;
		pushEnabled.isOn = GameMaster.Instance.PushNotificationManager.PushEnabled;

		musicEnabled.onValueChanged.AddListener((bool flag) =>
		{
			GameMaster.Instance.AudioManager.MusicEnabled = flag;

			if (IsShown)
				Messenger.Broadcast("buttonPressed");
		});

		soundEnabled.onValueChanged.AddListener((bool flag) =>
		{
			GameMaster.Instance.AudioManager.SoundEnabled = flag;

			if (IsShown)
				Messenger.Broadcast("buttonPressed");
		});

		pushEnabled.onValueChanged.AddListener((bool flag) =>
		{
			GameMaster.Instance.PushNotificationManager.PushEnabled = flag;

			if (IsShown)
				Messenger.Broadcast("buttonPressed");
		});

		languageDropdown.onValueChanged.AddListener((int idx) => 
		{
			// Runs as a coroutine on this window, so the caption placeholder and the wait belong
			// to this object.
			StartCoroutine(SwitchLanguage(idx));
		});
	}


	private IEnumerator SwitchLanguage(int languageIdx)
	{
		// The caption shows "..." while loading. Quests are fetched only after LoadLocalisationCo
		// has finished.
		languageDropdown.captionText.text = "...";
		yield return StartCoroutine(GameMaster.Instance.LocaManager.LoadLocalisationCo(languageIdx));
		GameMaster.Instance.QuestManager.FetchNewQuests();
	}


	public override void Localize()
	{
		base.Localize();
		// The options follow the order of LanguageKeys, so a dropdown index is passed straight to
		// LoadLocalisationCo as a language index.
		languageDropdown.options.Clear();
		foreach (string language in GameMaster.Instance.LocaManager.LanguageKeys)
		{
			string localisedString = GameMaster.Instance.LocaManager.GetLocalisedString("languages", language);
			languageDropdown.options.Add(new Dropdown.OptionData(localisedString));
		}
		languageDropdown.captionText.text = GameMaster.Instance.LocaManager.GetLocalisedString("languages", GameMaster.Instance.LocaManager.CurrentLanguage);
		// Assigning value raises onValueChanged whenever the index changes. Once Start has added
		// its listener, that starts SwitchLanguage for the new index.
		languageDropdown.value = GameMaster.Instance.LocaManager.CurrentLanguageIndex;
	}

	private void LoginClicked()
	{
		Singleton<GUIController>.Instance.frames.loginWindow.Show();
	}

	void LogoutClicked()
	{
		GameMaster.Instance.UserConfig.Logout();
	}

	public override void Show()
	{
        base.Show();
		UpdateLoginButtons();
	
	}

	void UpdateLoginButtons()
	{
		// Facebook and EMail both show logout, and NONE shows login. Any other login type leaves
		// both buttons as they were.
		switch (GameMaster.Instance.UserConfig.LoginType)
		{
			case UserConfig.LoginTypes.Facebook:
				loginButton.gameObject.SetActive(false);
				logoutButton.gameObject.SetActive(true);
				break;
			case UserConfig.LoginTypes.EMail:
				loginButton.gameObject.SetActive(false);
				logoutButton.gameObject.SetActive(true);
				break;
			case UserConfig.LoginTypes.NONE:
				loginButton.gameObject.SetActive(true);
				logoutButton.gameObject.SetActive(false);
				break;
		}
	}
}

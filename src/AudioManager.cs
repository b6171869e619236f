/*
 * Plays interface and game sounds when Messenger events fire and restores the theme music after
 * overlay tracks. Awake reads the mixer's starting volumes, applies the saved music and sound
 * toggles, and subscribes one closure per mapped event, so each event name plays a fixed clip
 * loaded through the asset bundle manager. Short effects share a small pool of cloned AudioSources
 * so several can overlap. Overlay tracks stop the main music and restart it when their clip ends.
 * The toggles persist in PlayerPrefs and act by setting exposed mixer parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using System;

public class AudioManager : MonoBehaviour {

    /// <summary>
    /// Caps the pool, including the inspector-assigned Sound source; once all six are playing,
    /// further effects are dropped.
    /// </summary>
    private const int MAX_SOUND_LAYERS = 6;

    public AudioMixer master;
    public AudioSource Music;
    public AudioSource OverlayMusic;
    public AudioSource Sound;

    private List<AudioSource> soundLayers = new List<AudioSource>();

    private float orgMusicVolume = 1f;
    private float orgSoundVolume = 1f;
    /// <summary>
    /// Mixer level in decibels used to silence a group; -80 is the lowest level an AudioMixer
    /// attenuates to.
    /// </summary>
    private float muted = -80f;


    /// <summary>
    /// Events broadcast without arguments, each mapped to the asset ID of a one-shot effect played
    /// through the pool.
    /// </summary>
    private static Dictionary<string, string> eventToSound = new Dictionary<string, string>() { 
        { "loadingFinished", "snd_loading_finished" },
        { "buttonPressed", "snd_button_pressed" },
        { "buildingClosed", "snd_building_close" },
        { "construction", "snd_construction" },
        { "constructionFinished", "snd_construction_finished" },
        { "buildingOpened_" + GlobalNames.Buildings.Category.event_buildings, "snd_event_building_open" },
        { "buildingOpened_" + GlobalNames.Buildings.Category.production_buildings, "snd_production_building_open" },
        { "levelUp", "snd_levelUp" },
        { "buildingOpened_storage", "snd_storage_open" },
        { "buildingOpened_town_hall", "snd_townhall_open" },
        { "buildingOpened_village_square", "snd_villagesquare_open" },
        { "buildingOpened_church", "snd_church" },
        { "windowClosed", "snd_window_close" },
        { "windowOpened", "snd_window_popup" },
        { "villagerGreetMale", "snd_villager_greet_male" },
        { "villagerGreetFemale", "snd_villager_greet_female" },
        { "boosted", "snd_boost" },
        { "production_started", "snd_production_started" },
        { "production_finished", "snd_production_finished" }
    };

    /// <summary>
    /// Events that interrupt the theme music with a longer clip on OverlayMusic instead of using a
    /// pool slot.
    /// </summary>
    private static Dictionary<string, string> eventToSoundOverlay = new Dictionary<string, string>() { 
        { "village_quest_success", "snd_villageEvent_Start" }
    };

    /// <summary>
    /// Keys are "pickUp_" plus a collected asset ID; the plain "pickUp" entry is the fallback for
    /// every other asset.
    /// </summary>
    private static Dictionary<string, string> specialSounds = new Dictionary<string, string>() { 
        { "pickUp", "snd_pickUp" },
        { "pickUp_idle", "snd_pickup_coins" },
    };

    public void Awake() {
        GameMaster.Instance.AudioManager = this;
        // The original volumes must be read before the toggles below run, or a disabled channel
        // would store -80 as its original level and could never be restored.
        master.GetFloat("MusicVolume", out this.orgMusicVolume);
        master.GetFloat("SoundVolume", out this.orgSoundVolume);
        PerformEnableMusic(MusicEnabled);
        PerformEnableSound(SoundEnabled);
        // The first pool entry is the template cloned when the pool grows, so it must be in place
        // before any sound plays.
        soundLayers.Add(this.Sound);
        SetupSounds();

        Messenger.AddListener("loadingFinished", StartThemeMusic);
    }

    private void SetupSounds() {
        foreach (var pair in eventToSound) {
            string soundPath = pair.Value;
            // Copying the value into a local gives each closure its own path.
            Messenger.AddListener(pair.Key, () => PlaySound(soundPath));
        }

        foreach (var pair in eventToSoundOverlay) {
            string soundPath = pair.Value;
            Messenger.AddListener(pair.Key, () => PlaySoundOverlay(soundPath));
        }

        Messenger.AddListener<string>("pickUp", PlayPickUpSound);
    }

    private void PlaySound(string soundPath) {
        AudioSource freeSource = GetFreeAudioSource();
        if (freeSource != null) {
            freeSource.pitch = 1f;
            PlaySound(freeSource, soundPath);
        }
    }

    private void PlaySoundOverlay(string soundPath) {
        Debug.Log("Play Sound Overlay");
        Music.Stop();
        PlaySound(OverlayMusic, soundPath);
        // Invoke finds the method by name, so renaming StartThemeMusic breaks this; with no clip
        // loaded the music restarts without delay.
        Invoke("StartThemeMusic", OverlayMusic.clip != null ? OverlayMusic.clip.length : 0f);
    }

    private void PlaySound(AudioSource source, string soundPath) {
        source.clip = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<AudioClip>(soundPath);

        if (source.clip != null) {
            source.Play();
        }
        else {
            Debug.LogWarning("Could not load sound with path: " + soundPath);
        }
    }

    private void StartThemeMusic() {
        if (!Music.isPlaying) {
            Music.Play();
        }
    }

    private void PlayPickUpSound(string assetID) {
        AudioSource freeSource = GetFreeAudioSource();
        if (freeSource != null) {
            string pickUpSoundPath;
            freeSource.pitch = 1f;
            if (!specialSounds.TryGetValue("pickUp_" + assetID, out pickUpSoundPath)) {
                pickUpSoundPath = specialSounds["pickUp"];
                // Generic pickups vary pitch between 0.6 and 1.4, e.g. a draw of 0.5 gives 0.6 +
                // 0.4 = 1.0, so repeated collections do not sound identical.
                freeSource.pitch = 0.6f + (float)random.NextDouble() * 0.8f;
            }
            PlaySound(freeSource, pickUpSoundPath);
        }
    }

    /// <summary>
    /// Returns the first idle source; otherwise clones the template while under MAX_SOUND_LAYERS,
    /// else warns and returns null so callers skip the sound.
    /// </summary>
    private AudioSource GetFreeAudioSource() {
        foreach (AudioSource source in soundLayers) {
            if (!source.isPlaying) {
                return source;
            }
        }
        if (soundLayers.Count < MAX_SOUND_LAYERS) {
            GameObject go = Instantiate(soundLayers[0].gameObject);
            go.transform.SetParent(this.transform);
            AudioSource newSource = go.GetComponent<AudioSource>();
            soundLayers.Add(newSource);
            return newSource;
        }
        Debug.LogWarning("Reached maximum amount of sound layers.");
        return null;
    }

    public bool MusicEnabled {
        get {
            // A missing key defaults to 1, so music and sound start enabled on a fresh install.
            return PlayerPrefs.GetInt("music_enabled", 1) == 1;
        }
        set {
            PlayerPrefs.SetInt("music_enabled", value ? 1 : 0);
            PerformEnableMusic(value);
        }
    }

    public bool SoundEnabled {
        get {
            return PlayerPrefs.GetInt("sound_enabled", 1) == 1;
        }
        set {
            PlayerPrefs.SetInt("sound_enabled", value ? 1 : 0);
            PerformEnableSound(value);
        }
    }

    public void PerformEnableMusic(bool flag) {
        // Mutes through the mixer level rather than stopping sources, so the music keeps running
        // silently and is heard again at its current position.
        this.master.SetFloat("MusicVolume", flag ? orgMusicVolume : muted);
    }

    private void PerformEnableSound(bool flag) {
        this.master.SetFloat("SoundVolume", flag ? orgSoundVolume : muted);
    }

    private static System.Random random = new System.Random();
}

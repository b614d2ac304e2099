/*
 * Binds the settings screen's sliders, toggles and resolution picker to the audio settings, the
 * quality level and the screen mode, and saves each change through AudioManager.saveSettings or
 * PlayerPrefs. Start registers the callbacks and then calls initialize, which copies the current
 * state into the controls. Music and sound each have an ON/OFF child pair that follows the enabled
 * flag, and a volume of zero counts as disabled. The resolution controls can only be used in
 * fullscreen, and Update re-checks this every frame while also keeping the blocking overlays
 * shown.
 */
using UnityEngine;


public class UISettingsPanel : MonoBehaviour
{
	public UISlider sliderMusic;
	public UISlider sliderSound;
	public GameObject musicButton;
	public GameObject soundButton;
	public UIToggle performanceToggle;
	public UIToggle windowModeToggle;
	public UIToggle resolutionToggle;
	public  UIResolutionPicker resolutionPicker;



	public SceneQualitySetting qualitySettings;

	public GameObject[] blockingAlphas;

	/// <summary>
	/// UISlider.setValue never invokes the registered callback, so the slider values set later in
	/// initialize do not feed back into AudioManager.
	/// </summary>
	private void Start()
	{
		sliderMusic.registerOnValueChangedBySliderCallback( onMusicVolumeChanged );
		sliderSound.registerOnValueChangedBySliderCallback( onSoundVolumeChanged );
		performanceToggle.registerOnValueChangedBySliderCallback( onPerformanceToggled );
		windowModeToggle.registerOnValueChangedBySliderCallback( onWindowModeToggled );
		resolutionPicker.registerOnItemChanged(onResolutionChanged);
		resolutionToggle.registerOnValueChangedBySliderCallback(onResolutionToggled);

		initialize();
	}


	void initialize()
	{

		// Exactly one of the ON and OFF children is active, chosen by the flag.
		musicButton.FindChildByName( "ON" ).SetActive( AudioManager.musicEnabled );
		musicButton.FindChildByName( "OFF" ).SetActive( !AudioManager.musicEnabled );
		soundButton.FindChildByName( "ON" ).SetActive( AudioManager.soundsEnabled );
		soundButton.FindChildByName( "OFF" ).SetActive( !AudioManager.soundsEnabled );

		if( AudioManager.musicEnabled )
		{


			sliderMusic.setValue( AudioManager.musicVolume );
		}
		else
		{
			// A disabled channel shows 0 on its slider, but the stored musicVolume is left as it
			// is, so enabling the channel again restores the earlier level.
			sliderMusic.setValue( 0 );
			AudioManager.Instance.StopMusic();
		}
		if( AudioManager.soundsEnabled )
			sliderSound.setValue( AudioManager.soundVolume );
		else
			sliderSound.setValue( 0 );



		performanceToggle.setValue( SceneQualitySetting.isHighQualitySetting() );
		// If the key has never been written, the default of 1 treats the game as fullscreen.
		windowModeToggle.setValue( PlayerPrefs.GetInt( "Screenmanager Is Fullscreen mode" , 1 ) == 1 );

		resolutionPicker.interactable= Screen.fullScreen;
		// The toggle shows high resolution whenever the current width differs from the low-res
		// width; for example, 1920 against a low-res width of 1280 turns it on.
		resolutionToggle.setValue(Screen.currentResolution.width != SceneQualitySetting.getLowRes().width);
		resolutionToggle.setInteractable(Screen.fullScreen);
	}



	/// <summary>
	/// Flipping the flag restores the slider to the stored volume instead of changing the volume,
	/// and enabling it restarts the hub map track.
	/// </summary>
	public void toggleMusicEnabled()
	{
		AudioManager.musicEnabled = !AudioManager.musicEnabled;

		musicButton.FindChildByName( "ON" ).SetActive( AudioManager.musicEnabled );
		musicButton.FindChildByName( "OFF" ).SetActive( !AudioManager.musicEnabled );

		if( AudioManager.musicEnabled ) {
			sliderMusic.setValue( AudioManager.musicVolume );
			AudioManager.Instance.PlayMusic( "Sounds/mus_hub_map" );
		}
		else
		{
			sliderMusic.setValue( 0 );
			AudioManager.Instance.StopMusic();
		}

		AudioManager.saveSettings();
	}


	public void toggleSoundEnabled()
	{
		AudioManager.soundsEnabled = !AudioManager.soundsEnabled;

		soundButton.FindChildByName( "ON" ).SetActive( AudioManager.soundsEnabled );
		soundButton.FindChildByName( "OFF" ).SetActive( !AudioManager.soundsEnabled );

		if( AudioManager.soundsEnabled )
			sliderSound.setValue( AudioManager.soundVolume );
		else
			sliderSound.setValue( 0 );

		AudioManager.saveSettings();
	}


	/// <summary>
	/// Dragging to 0 disables music, and any value above 0 enables it. The track restarts only when
	/// music goes from disabled to enabled: a change from 0 to 0.4 plays it, but a change from 0.4
	/// to 0.6 does not.
	/// </summary>
	private void onMusicVolumeChanged( float newValue )
	{
		bool wasMusicEnabled = AudioManager.musicEnabled;
		AudioManager.musicEnabled = newValue > 0;
		if( AudioManager.musicEnabled && !wasMusicEnabled )
			AudioManager.Instance.PlayMusic( "Sounds/mus_hub_map" );
		AudioManager.musicVolume = newValue;
		AudioManager.saveSettings();

		musicButton.FindChildByName( "ON" ).SetActive( AudioManager.musicEnabled );
		musicButton.FindChildByName( "OFF" ).SetActive( !AudioManager.musicEnabled );
	}


	private void onSoundVolumeChanged( float newValue )
	{
		AudioManager.soundsEnabled = newValue > 0;
		AudioManager.soundVolume = newValue;
		AudioManager.saveSettings();


		soundButton.FindChildByName( "ON" ).SetActive( AudioManager.soundsEnabled );
		soundButton.FindChildByName( "OFF" ).SetActive( !AudioManager.soundsEnabled );
	}


	/// <summary>
	/// Does nothing when high quality is unsupported. The pref has to be written before
	/// updateQuality runs, so that updateQuality applies the new level.
	/// </summary>
	private void onPerformanceToggled( bool newValue )
	{
		if( !SceneQualitySetting.isHighQualitySupported() )
			return;

		PlayerPrefs.SetInt( "_quality", ( newValue ? 1 : 0 ) );
		qualitySettings.updateQuality();
	}


	private void onWindowModeToggled( bool isFullscreen )
	{
		if( isFullscreen )
		{
			// Uses the width and height saved under "sw"/"sh", and falls back to the current
			// display resolution if neither was ever saved.
			Screen.SetResolution( PlayerPrefs.GetInt( "sw" , Screen.currentResolution.width ) , PlayerPrefs.GetInt( "sh" , Screen.currentResolution.height ) , true );
		}
		else
		{
			Screen.fullScreen = false;
		}

		resolutionPicker.interactable= isFullscreen;
		resolutionToggle.setInteractable(isFullscreen);

		PlayerPrefs.SetInt( "Screenmanager Is Fullscreen mode" , isFullscreen ? 1 : 0 );
	}

	/// <summary>
	/// Applies the picked mode with its refresh rate. It then saves the size so that returning from
	/// windowed mode to fullscreen restores this size.
	/// </summary>
	void onResolutionChanged( Resolution resolution )
	{
		Screen.SetResolution(resolution.width, resolution.height, true, resolution.refreshRate);
		PlayerPrefs.SetInt("sw", resolution.width);
		PlayerPrefs.SetInt("sh", resolution.height);
		PlayerPrefs.Save();
	}

	void onResolutionToggled( bool isHighRes )
	{
		Resolution newResolution = SceneQualitySetting.getLowRes();
		if( isHighRes )
			newResolution = SceneQualitySetting.getHighRes();

		// This request uses the display's default refresh rate, unlike onResolutionChanged.
		Screen.SetResolution(newResolution.width, newResolution.height, true);

		// Saves the size Screen reports one second later, not the requested values.
		PromisedLeanTween.waitForSeconds(1.0f).Then( () =>
		{
			PlayerPrefs.SetInt("sw", Screen.width);
			PlayerPrefs.SetInt("sh", Screen.height);
			PlayerPrefs.Save();
		});
	}

	/// <summary>
	/// Each frame, while the panel is shown, forces the overlays on and matches the window toggle
	/// and the resolution toggle to the actual Screen.fullScreen.
	/// </summary>
	private void Update()
	{
		if (!gameObject.activeSelf)
		{
			hideAlphas();
			return;
		}
		blockingAlphas.forEach((blockingAlpha) => { blockingAlpha.SetActive(true); });
		windowModeToggle.setValue( Screen.fullScreen );
		resolutionToggle.setInteractable(Screen.fullScreen);
	}

	/// <summary>
	/// Hides the overlays when the panel is disabled so they do not stay behind it.
	/// </summary>
	private void OnDisable()
	{
		hideAlphas();
	}

	public void hideAlphas()
	{
		blockingAlphas.forEach((blockingAlpha) => { blockingAlpha.SetActive(false); });
	}
}

/*
 * Drives the world-map scene. Awake loads settings and level progress, settles the current
 * location from a static field or per-profile PlayerPrefs, and shows only that location. It binds
 * a pool of node-base objects to the location's map nodes and works out the last unlocked level.
 * Update waits until no tutorial queue runs, then hands control from the animation camera to the
 * interactive camera and starts the showNodes coroutine, while advancing the road drawing and the
 * map dissolve. TouchKit gestures and the scroll wheel either move the camera inside its bounds or
 * raycast into the scene to open nodes, switch locations or open the card carousel. Static fields
 * carry state across scene loads, and per-profile PlayerPrefs keys start with "_profile" plus the
 * active profile index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

//
// Implements all event handlers for MapScreen.
//
public class MapScreen : MonoBehaviour {
	/// <summary>
	/// Size of the node-base pool built once in instantiateNodeBases;
	/// assignNodeBasesToCurrentLocation gives pool entry i to map node i, so it relies on every
	/// location having at most this many map nodes.
	/// </summary>
	private const int MAX_NODE_BASES = 25;
	
	// keep some properties
	public GamePlayProperties gamePlayProperties;
	public FrontEndProperties frontendProperties;

	// locations
	public MapLocation[] mapLocations;

	// fader
	public UIFader fader;

	// road
	public MapRoad road;

	// planes
	public GameObject mapPlane;

	// cameras
	public Camera animationCamera;
	public Camera interactiveCamera;

	// card prefab
	public GameObject levelCardPrefab;

	// audio
	public AudioSource audioSource;

	// animation properties
	public float delayBetweenDropsTime = 0.2f;
	public float roadTotalDrawTime = 5f;
	public float mapTextureDissolveTime = 5f;
	public float initialDelayTime = 2f;

	public float cameraPanSpeed = 1f;
	public float cameraZoomSpeed = 1f;
	public float cameraRotateSpeed = 1f;

	/// <summary>
	/// updateCameraPosition clamps the camera's local position to these bounds axis by axis; the
	/// default cube of side 10000 centred on the origin allows -5000 to 5000 on each axis.
	/// </summary>
	public Bounds cameraBounds = new Bounds(Vector3.zero, Vector3.one * 10000f);

	// class instance variables
	[HideInInspector]
	public static int m_CurrentLevel;
	[HideInInspector]
	public List<LevelInfo> levels = new List<LevelInfo>();
	private List<GameObject> levelCards = new List<GameObject>();
	/// <summary>
	/// Index of the last playable node in the current location, set by initLevels; -1 until a match
	/// is found, and used as a node index by showNodes, switchToLocation and UnlockRoadToNextNode.
	/// </summary>
	private int lastUnlockedLevel = -1;
	// private variables
	private float currTime;
	/// <summary>
	/// Seconds into the road draw animation; it starts negative so the road stays hidden for the
	/// initial delay, and updateRoad caps it at roadTotalDrawTime.
	/// </summary>
	private float roadDrawTime;
	private bool isPlayingRoadSound;
	/// <summary>
	/// Last value passed to setRoadUnlockedLength; updateRoad compares the visible length against
	/// it to start and stop the road-drawing sound.
	/// </summary>
	private float lastRoadUnlockedLength;
	/// <summary>
	/// Static, so it survives scene reloads; once set, Awake starts roadDrawTime at the full
	/// duration and the road appears already drawn.
	/// </summary>
	private static bool hasPlayedRoadAnimationBefore;
	/// <summary>
	/// The first recognized event of each pan gesture is used only to reset this flag and does not
	/// move the camera; gestureCompleteEvent sets it back to true.
	/// </summary>
	private bool isFirstPan = true;
	/// <summary>
	/// Name of the active location, shared across scene loads; when empty, checkCurrentLocation
	/// fills it from the profile's saved value or a default.
	/// </summary>
	public static string currentLocation = string.Empty;
	/// <summary>
	/// True until the first tap or the end of showNodes; while set, showNodes waits out the intro
	/// delay, staggers node drops and uses a longer camera zoom, and initScene may show the welcome
	/// panel.
	/// </summary>
	public static bool isFirstTime = true;
	private bool isNodeAnimationDone;
	[HideInInspector]
	public bool alreadyClickedANode;
	/// <summary>
	/// Pool of node-base instances; only the first mapNodes.Length entries are active and bound at
	/// any time.
	/// </summary>
	private List<MapNodeBase> nodeBases;
	public string nodeBaseName = "Map/NodeBase";
	public bool isShop { get; set; }
	public UIAnimationQueue[] tutorials;
	public UIShopToggle shopToggleButton;
	public UIShopToggle mapToggleButton;
	public float shopMapBoundaryX;
	public UICardCollection cardCarousel;
	/// <summary>
	/// When set, showNodes shows this summary on the node with the matching level number, then
	/// flies the camera to it and clears the field; switchToLocation also clears it.
	/// </summary>
	public static LevelInfo nextGameSummaryToShow;
	public static LevelInfo previousLevelInfo;
	public static MapScreen Instance { get; private set; }
	public static string lastUnlockedLocation = string.Empty;
	public Transform cameraOverviewTransform;
	public GameObject settingsPanel;

	public static bool isPublisherBuild;
	public static bool immediatelyGoToStore;
	/// <summary>
	/// Time.time of the last consumed tap; ignoreThisTap stays true for the rest of that frame, so
	/// other gesture handlers in the same frame skip their work.
	/// </summary>
	public static float lastTapTimestamp { get; set; }

	public bool ignoreThisTap { 
		get {
			// Exact comparison with the current frame time; Awake stores -1, which Time.time never
			// equals, so no input is ignored at start.
			return lastTapTimestamp == Time.time;
		}
	}

	//
	// Called when the script instance is being loaded
	//
	private void Awake() {

		// Reset on each scene load so a stamp left from a previous scene cannot block input.
		MapScreen.lastTapTimestamp = -1;

		MapScreen.Instance = this;

		// load saved settings
		AudioManager.loadSettings();

		// load the level info
		LevelManager.setGamePlayProperties(this.gamePlayProperties);
		// Level data must be loaded before checkCurrentLocation and initScene, which both query
		// LevelManager for locations and level infos.
		LevelManager.load();

		// Must run before initScene, which activates and indexes mapLocations by currentLocation.
		checkCurrentLocation();

		initScene();

		// In a publisher build, reaching last unlocked index 5 (the sixth node) wipes all
		// PlayerPrefs, zeroes the wallet, clears pending store and card lists and loads
		// ContactScreen, returning before touch input and the road are set up.
		if (isPublisherBuild) {
			if (GetLastUnlockedLevelIndex() == 5) {
				PlayerPrefs.DeleteAll();
				PlayerPrefs.Save();
		
				GameController.player.wallet = 0;
		
				UIStore.newUnlockedItems.Clear();
				UICardCollection.isCardPending.Clear();
				Application.LoadLevel("ContactScreen");
				return;
			}
		}

		// initialize touches
		initTouchKit();

		// Both clocks start at minus the initial delay, for example -2; Update advances currTime
		// only once showNodes has set it to 0, while updateRoad moves roadDrawTime up from -2, so
		// the road starts to appear after two seconds.
		roadDrawTime = currTime = -this.initialDelayTime;
		if (hasPlayedRoadAnimationBefore) {
			roadDrawTime = roadTotalDrawTime;
		}
		
		// The road starts fully hidden with nothing unlocked; showNodes later sets the unlocked
		// length from lastUnlockedLevel.
		if (this.road != null) {
			this.road.setRoadVisibleLength(0);
			this.setRoadUnlockedLength(0);
		}
		
		AchievementSystem.loadCodeStaticAchievements();
		AchievementSystem.loadStateFromProvider();
		
		// Invoke calls the method by name, so renaming playMusic or visitStore without changing
		// these strings stops the call from running.
		Invoke("playMusic", 0.2f);	

		// One-shot request from another screen; it is cleared here so the next load of this scene
		// does not open the store again.
		if (immediatelyGoToStore) {
			Invoke("visitStore", 0.1f);
			immediatelyGoToStore = false;
		}

		// When the static flag is set, all coroutines on this object are stopped shortly after
		// start and a panel is shown; onWorkaroundWipeoutDBClick clears the flag and resets
		// progress.
		if (levelWorkAroundFix) {
			Invoke("StopAllCoroutines", 0.1f);
			levelWorkAroundFixPanel.SetActive(true);
		}
	}
	
	/// <summary>
	/// Only resolves when the static name is empty. The saved per-profile location is used if it
	/// exists and is unlocked; otherwise, or when no key exists, the default "Nile Delta" is used.
	/// </summary>
	private void checkCurrentLocation() {
		if (String.IsNullOrEmpty(currentLocation)) {
			if (PlayerPrefs.HasKey("_profile"+Profiles.currentActiveProfileIndex+"_lastLocation")) {
				if (!isLocationLocked(PlayerPrefs.GetString("_profile"+Profiles.currentActiveProfileIndex+"_lastLocation",string.Empty))) {
					currentLocation = PlayerPrefs.GetString("_profile"+Profiles.currentActiveProfileIndex+"_lastLocation",string.Empty);
				} else {
					currentLocation = "Nile Delta";
				}
			} else {
				currentLocation = "Nile Delta";
			}
		}
	}

	
	/// <summary>
	/// Counts played levels across all locations except "tutorials" and "demobuild" (compared in
	/// lower case); a level counts if it has stars or a non-zero time. For example, a threshold of
	/// 10 with 9 played levels reports the location as locked.
	/// </summary>
	private bool isLocationLocked(string locationName) {

		int playedLevels = 0;
		LevelManager.getLocations().ToArray().forEach(loc => {
			if (loc.ToLower() == "tutorials" || loc.ToLower() == "demobuild") return;
			LevelManager.getLevelInfosByLocation(loc).ToArray().forEach(info =>
			{
				playedLevels += (info.numStars > 0 || info.timeNeeded > 0) ? 1 : 0;
			});
		});

		return gamePlayProperties.getLocationByName(locationName).unlocksAfterXLevels > playedLevels;
	}
	
	/// <summary>
	/// Inspector pairing of a location name with its lock and checkmark objects; initScene matches
	/// names without regard to case, handleTapOnScrolls matches them exactly.
	/// </summary>
	[Serializable]
	public class MapLockedObjects
	{
		public string locationName;
		public GameObject lockObject;
		public GameObject checkmarkObject;
	}
	public MapLockedObjects[] locationLocks;
	public GameObject developerTools;
	public GameObject levelWorkAroundFixPanel;
	public static bool levelWorkAroundFix;

	
	// Use this for late initialization
	void Start () {

		// Runs after Awake, so currentLocation is already resolved and the location is active.
		MapLocation curr = mapLocations[getLocationIndex(currentLocation)];

		if (SceneQualitySetting.isHighQualitySetting()) {
			// At high quality, the location's scroll material dissolves from ratio 0 to 1 over
			// mapTextureDissolveTime; otherwise the scroll object is hidden.
			StartCoroutine(dissolveMaterial(curr.scrollObject.GetComponent<Renderer>().material, 0, 1, mapTextureDissolveTime));
		} else {
			curr.scrollObject.SetActive(false);
		}
		
		// Sets both map plane textures to the current location's texture, replacing the pair set
		// in initScene, so the plane dissolve shows that one texture whatever the ratio.
		setMapTextures(curr.mapTexture, curr.mapTexture);

		// Keeps the audio source's object alive when later scenes load.
		DontDestroyOnLoad(audioSource.gameObject);
	}

	void visitStore() {
		// A near-zero duration makes the camera jump to the store target at once.
		MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.Store, 0.0001f);
		shopToggleButton.onStoreToggle();
	}
	
	void playMusic() {
		AudioManager.soundsEnabled = AudioManager.soundsEnabled;
		AudioManager.Instance.CrossFadeMusic("Sounds/mus_hub_map");
	}
	
	// Update is called once per frame
	void Update () {

		// One-time handover on the first frame with no tutorial running, skipped for this scene
		// instance when initTutorial started the store tutorial. The interactive camera copies the
		// animation camera's pose before taking over.
		if (firstUpdate && noTutorialsArePlaying() && !storeTutorialWasPlayed) {
			interactiveCamera.transform.position = animationCamera.transform.position;
			interactiveCamera.transform.forward = animationCamera.transform.forward;
			animationCamera.gameObject.SetActive(false);
			interactiveCamera.gameObject.SetActive(true);

			// noTutorialWasPlaying is cleared by noTutorialsArePlaying whenever it sees a running
			// tutorial; in that case the camera flies to node 0 and opens its panel instead of
			// starting the node drop.
			if (!noTutorialWasPlaying) {
				hideInfoPanel();
				MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.LastUnlockedNode, GetNodePosition(0), () => {
					MapNode[] mapNodes = mapLocations[getLocationIndex(currentLocation)].mapNodes;
					mapNodes[0].getNodeBase().onClick(levels[0]);
				}, 2f);
			}

			// After a 1.25 second tween, the HUD canvas switches to screen-space overlay;
			// onCheatResetProgress sets it back to camera space.
			LeanTween.value(this.gameObject, 0, 1, 1.25f).setOnComplete(()=> {
				if (hudObject != null)
					hudObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			});
			if (noTutorialWasPlaying) {
				StartCoroutine(showNodes());
			}
			firstUpdate = false;
		}

		// The road and the map dissolve advance only while no tutorial runs, so a tutorial freezes
		// both.
		if (noTutorialsArePlaying()) {
			updateRoad();
			updateMapTransformation();

			// A negative currTime marks the intro delay that showNodes waits out; only after
			// showNodes sets it to 0 does time start to accumulate here.
			if (currTime >= 0) {
				currTime += Time.deltaTime;
			}
		}
		
		checkForScrollWheel();		
		
		// preserve battery.
		if (Time.frameCount%30 == 0) {
			// Forces a full garbage collection every 30th frame.
			System.GC.Collect();
		}
				
		// Escape toggles the exit dialog, closing it through onStayClick when it is already open.
		if (Input.GetKeyDown(KeyCode.Escape)) { 
            if (wantToExitPanel.activeSelf) {
				onStayClick();
			} else {
				showExitPanel();
			}
		}
	}
    
	/// <summary>
	/// A null array counts as no tutorials. Every element is checked, and seeing a running one
	/// clears noTutorialWasPlaying for the rest of the scene.
	/// </summary>
	public bool noTutorialsArePlaying() {
		if (tutorials == null) return true;

		bool foundTutorialPlaying = false;
        foreach (UIAnimationQueue uiaq in tutorials)
        {
            if(uiaq.isCurrentlyRunning())
                foundTutorialPlaying = true;
        }
        if (foundTutorialPlaying)
            noTutorialWasPlaying = false;

        return !foundTutorialPlaying;
	}

	//
	// Sets total unlocked length of the road and updates its appearance
	//
	void setRoadUnlockedLength(float unlockedLength) {
		this.lastRoadUnlockedLength = unlockedLength;
		this.road.setRoadUnlockedLength(unlockedLength);
	}
	
	//
	// Sets total visible length of the road and updates its appearance
	//
	void setRoadVisibleLength(float totalVisibleLength) {
		this.road.setRoadVisibleLength(totalVisibleLength);
	}

	//
	// Updates road's visibility and animates it.
	//
	void updateRoad() {

		if (this.road != null) {
			
			// The draw clock keeps rising each frame, including through negative values during the
			// initial delay, but never passes roadTotalDrawTime.
			this.roadDrawTime = Mathf.Min(this.roadDrawTime + Time.deltaTime, this.roadTotalDrawTime);
            
			// Linear mapping: with a roadLength of 100 and a total time of 5, a clock of 2 gives a
			// visible length of 40.
			float totalVisibleLength = this.roadDrawTime * this.road.roadLength/this.roadTotalDrawTime;
			
            // time to play sound
			setRoadVisibleLength(totalVisibleLength);

            // The drawing sound plays only while the visible part is growing inside the unlocked
            // part, and stops once it reaches lastRoadUnlockedLength.
            if (totalVisibleLength > 0f && totalVisibleLength < lastRoadUnlockedLength && !isPlayingRoadSound) {
                AudioManager.PlaySfx(AudioClips.MapRoadIsBeingDrawn);
                isPlayingRoadSound = true;
			} else if (totalVisibleLength >= lastRoadUnlockedLength && isPlayingRoadSound) {
				AudioManager.stop(AudioClips.MapRoadIsBeingDrawn);
				isPlayingRoadSound = false;
			}
			
			// Set on any frame the road exists, so a scene reload skips the draw animation even if
			// it was cut short.
			hasPlayedRoadAnimationBefore = true;
		}
	}

	//
	// Updates map plane transformation with transition animation running
	//
	void updateMapTransformation() {
		// The ratio is currTime divided by the dissolve time, for example 2.5 of 5 seconds gives
		// 0.5; it is negative during the intro and is not clamped here.
		setMaterialDissolveRatio(getMapPlaneMaterial(), currTime / mapTextureDissolveTime);
	}

	//
	// Returns reference to materials in the map plane object
	//
	Material getMapPlaneMaterial() {
		if (mapPlane != null) {
            // sharedMaterial is the material asset used by every renderer that shares it, so the
            // texture and ratio changes here are not limited to a per-object copy.
            return mapPlane.GetComponent<Renderer>().sharedMaterial;
		}
		return null;
	}

	//
	// Sets blending ratio between matSrc and matDest for the material
	//
	void setMaterialDissolveRatio(Material mat, float ratio) {
		if (mat != null) {
			mat.SetFloat("_Ratio", ratio);
		}
	}

    //
    // Coroutine to dissolve material
    //
    IEnumerator dissolveMaterial(Material mat, float startRatio, float endRatio, float duration) 
    {
        float playTime = 0;

        // Linear blend between the two ratios; for start 1, end 0 and a duration of 5, the value
        // at 2 seconds is 0.6. The loop can stop short of the duration, so endRatio is set exactly
        // afterwards.
        while (playTime <= duration)
        {
            // get ratio, i.e. the ratio between Src and Dest
            float ratio = playTime / duration;
            setMaterialDissolveRatio(mat, (1 - ratio) * startRatio + ratio * endRatio);

            playTime += Time.deltaTime;

            yield return null;
        }

        // make sure animation ends properly.
        setMaterialDissolveRatio(mat, endRatio);
        yield return null;
    }

	//
	// Sets textures to the map plane
	//
	void setMapTextures(Texture srcTex, Texture dstTex) {
		Material mat = getMapPlaneMaterial();
		if (mat != null) {
			// The shader blends _SrcTex into _MainTex by the _Ratio value set through
			// setMaterialDissolveRatio.
			mat.SetTexture("_SrcTex", srcTex);
			mat.SetTexture("_MainTex", dstTex);
		}
	}

	/// <summary>
	/// Exact, case-sensitive linear search returning -1 when the name is absent; callers index
	/// mapLocations with the result directly.
	/// </summary>
	public int getLocationIndex(string locationName) {

		int index = 0;

		foreach (MapLocation loc in mapLocations) {
			if (loc.locationName == locationName) {
				return index;
			}

			index++;
		}

		return -1;
	}
	
	private void initScene() {

		// Same played-level count as isLocationLocked, used to decide which location locks to
		// show.
		int playedLevels = 0;
		LevelManager.getLocations().ToArray().forEach(loc => {
			if (loc.ToLower() == "tutorials" || loc.ToLower() == "demobuild") return;
			LevelManager.getLevelInfosByLocation(loc).ToArray().forEach(info => {
				playedLevels += (info.numStars > 0 || info.timeNeeded > 0) ? 1 : 0;
			});
		});
		
		// init locations
		foreach (MapLocation mapLocation in this.mapLocations) {
			// lock/unlock locations
			bool isLocationUnlocked = gamePlayProperties.getLocationByName(mapLocation.locationName).unlocksAfterXLevels <= playedLevels;
			bool isLocationFinished = LevelManager.isLocationFinished(mapLocation.locationName);
			
			// Each mapLocation needs a matching locationLocks entry, since its lock and checkmark
			// objects are used without a null check.
			MapLockedObjects curLocationLock = locationLocks.first(lo => { return lo.locationName.ToLower() == mapLocation.locationName.ToLower(); });
			curLocationLock.lockObject.SetActive(!isLocationUnlocked);
			curLocationLock.checkmarkObject.SetActive(isLocationFinished);
			
			// A location is announced as newly unlocked only the first time per profile and only
			// if its threshold is non-zero; if several qualify in one load, lastUnlockedLocation
			// ends up as the last one in mapLocations order.
			if (!PlayerPrefs.HasKey("_profile"+Profiles.currentActiveProfileIndex+"_lock"+mapLocation.locationName) && isLocationUnlocked && gamePlayProperties.getLocationByName(mapLocation.locationName).unlocksAfterXLevels != 0) {
				lastUnlockedLocation = mapLocation.locationName;
				tutorials.first(tut => tut.tutorialType == TutorialType.NewLocationUnlocked).runTutorial();
				PlayerPrefs.SetInt("_profile"+Profiles.currentActiveProfileIndex+"_lock"+mapLocation.locationName, 1);
			}
			
			// Only the active location's object stays enabled; all others are hidden.
			bool bLocationIsCurrentlyActive = (mapLocation.locationName == currentLocation);
			
			// Hide all the locations that are not selected. Order: Scroll->Markers->Nodes
			mapLocation.gameObject.SetActive(bLocationIsCurrentlyActive);
			
			// Set road shape and scroll textures
			if (bLocationIsCurrentlyActive) {
				
				// Last location scroll texture as old scroll texture. HACK!
				MapLocation lastLocation = this.mapLocations[0];
				// The plane's source texture always comes from mapLocations[0], and its
				// destination is the current location's texture.
				MapLocation newLocation = this.mapLocations[getLocationIndex(currentLocation)];
				
				this.setMapTextures(lastLocation.mapTexture, newLocation.mapTexture);
				
				this.road.mapLocation = mapLocation;
				this.road.RecreateRoadMesh();
			}
		}
		
		// Order matters: the pool must exist before it is bound, levels and lastUnlockedLevel come
		// next, and tutorials start last so the welcome check below sees them.
		instantiateNodeBases();
		assignNodeBasesToCurrentLocation();
		
		// initLevels reads this.levels for the current location, which the binding above does not
		// need.
		initLevels();

		initTutorial();				

		// The welcome panel appears only on a first visit with no tutorial started by
		// initTutorial.
		if (noTutorialsArePlaying() && isFirstTime) {
			welcomePanel.triggerPanel();
		}
	}
	
	bool storeTutorialWasPlayed;
	private void initTutorial() {
		
		// Whether the store tutorial has played is kept in a per-profile SimpleDB table; a row
		// with "false" is added when missing so the parse below always finds one.
		SimpleDB db = new PlayerPrefsSimpleDBImpl();
		db.setDatabase("_profile"+Profiles.currentActiveProfileIndex);
		DBTable table = db.getTable("tutorialAlreadyPlayed");
		
		string groupName = "storeTutorial";
		
		// Rows are matched on column 0 and the flag is read from column 1.
		DBRow tutorialProgress = table.getRows().first(r => r[0] == groupName);
		if (tutorialProgress == null) {
			table.addRow(new string[] {groupName, "false"});
			tutorialProgress = table.getRows().first(r => r[0] == groupName);
		}
		
		// Boolean.Parse accepts only "true" or "false" text, which is all this method writes to
		// column 1.
		bool wasTutorialPlayedBefore = Boolean.Parse (tutorialProgress[1]);

		// tutorials is used by index: 0 is the store tutorial, 1 the intro and 2 the end-of-game
		// tutorial, so the inspector order must match.
		if (UIStore.newUnlockedItems.Count > 0 && !wasTutorialPlayedBefore) {
			tutorials[0].runTutorial();
			storeTutorialWasPlayed = true;
			
			// mark as played 
			tutorialProgress[1] = "true";
			db.updateTable(table);
		}

		// The intro runs once per profile, tracked by the "_introTut" key.
		bool introPlayed = PlayerPrefs.HasKey("_profile"+Profiles.currentActiveProfileIndex+"_introTut") && PlayerPrefs.GetInt("_profile"+Profiles.currentActiveProfileIndex+"_introTut",0) != 0;
		
		if (!introPlayed) {
			UIAnimationQueue.mapIntroAlreadyShown = false;
			tutorials[1].runTutorial();
			PlayerPrefs.SetInt("_profile"+Profiles.currentActiveProfileIndex+"_introTut", 1);
			PlayerPrefs.Save();
		}

		int playedLevels = 0;
		int totalLevels = 0;
		LevelManager.getLocations().ToArray().forEach(loc => {
			if (loc.ToLower() == "tutorials" || loc.ToLower() == "demobuild") return;
			
			LevelInfo[] infos = LevelManager.getLevelInfosByLocation(loc).ToArray();
			totalLevels += infos.Length;
			
			infos.forEach(info =>
			{
				playedLevels += (info.numStars > 0 || info.timeNeeded > 0) ? 1 : 0;
			});
		});

		// The end-of-game tutorial runs once per profile when the played count reaches the total,
		// which also holds when the total is 0.
		if (playedLevels >= totalLevels) {
			bool eogTutPlayed = PlayerPrefs.HasKey("_profile"+Profiles.currentActiveProfileIndex+"_eogTut") && PlayerPrefs.GetInt("_profile"+Profiles.currentActiveProfileIndex+"_eogTut",0) != 0;

			if (!eogTutPlayed) {
                tutorials[2].runTutorial();
				PlayerPrefs.SetInt("_profile"+Profiles.currentActiveProfileIndex+"_eogTut", 1);
				PlayerPrefs.Save();
			}
		}
	}
	
	/// <summary>
	/// Loads this.levels for currentLocation, hides every map node until showNodes drops it, and
	/// finds lastUnlockedLevel: the unlocked level that is either last or followed by a locked one.
	/// For the lock pattern unlocked, unlocked, locked, locked, the result is 1.
	/// </summary>
	void initLevels () {
		
		// Gets all Questions in the Location
		this.levels = LevelManager.getLevelInfosByLocation(currentLocation);
		
		int lastLocationIndex = getLocationIndex(currentLocation);
		
		MapLocation ml = this.mapLocations[lastLocationIndex];
		int counter = 0;
		foreach (MapNode mn in ml.mapNodes) {
			
			// Initialize nodes
			mn.gameObject.SetActive(false);
			// The renderer is also disabled, so a node stays invisible even when showNodes later
			// activates its object.
			mn.gameObject.GetComponent<Renderer>().enabled = false;
			
			// Only indices below levels.Count are read, because both branches test counter + 1
			// against the count before indexing.
			if ((counter+1 == levels.Count && !levels[counter].isLocked) || (counter+1 < levels.Count && !levels[counter].isLocked && levels[counter+1].isLocked))
				lastUnlockedLevel = counter;
			
			counter++;
		}
	}

	void instantiateNodeBases() {
		// Every pool entry is a new instance of the prefab loaded from Resources at nodeBaseName,
		// given the scene quality setting and left inactive.
		nodeBases = new List<MapNodeBase>(MAX_NODE_BASES);

		for (int i=0;i<MAX_NODE_BASES;i++) {
			// The as-cast yields null if the loaded asset is not a MapNodeBase.
			MapNodeBase node = Instantiate(Resources.Load(nodeBaseName, typeof(MapNodeBase))) as MapNodeBase;
			GameObjectQualitySetting gobjSettings = node.GetComponent<GameObjectQualitySetting>();
			if (gobjSettings != null) {
				gobjSettings.setSceneQualitySetting(this.sceneQualitySetting);
			}

			nodeBases.Add(node);

			// handling first time.
			nodeBases[i].gameObject.SetActive(false);
		}	
	}

	void assignNodeBasesToCurrentLocation() {
		
		int lastLocationIndex = getLocationIndex(currentLocation);
		MapLocation ml = this.mapLocations[lastLocationIndex];

		// Binds pool entry ii to map node ii, activates it and configures it for the game mode of
		// level ii in the current location.
		for (int ii=0;ii<ml.mapNodes.Length;ii++) {
			ml.mapNodes[ii].SetNodeBase(nodeBases[ii]);
			nodeBases[ii].gameObject.SetActive(true);
			nodeBases[ii].setupForGameMode(LevelManager.getLevelInfo(currentLocation, ii).gameMode);
		}
	}

	void releaseCurrentLocationNodeBases() {
		int lastLocationIndex = getLocationIndex(currentLocation);
		MapLocation ml = this.mapLocations[lastLocationIndex];

		// Must run while currentLocation still names the old location, as switchToLocation does,
		// or the wrong nodes are unbound.
		for (int ii=0;ii<ml.mapNodes.Length;ii++) {
			nodeBases[ii].gameObject.SetActive(false);
			ml.mapNodes[ii].SetNodeBase(null);
		}
	}

	private bool isScreenTransitionInProgress {
		get {
			// Reports no transition when no ink splash object is assigned.
			if (inkSplashEffectObject != null) {
				InkSplashEffect splashEffect = inkSplashEffectObject.GetComponent< InkSplashEffect >();
				return splashEffect.isTransitioning;
			}
			return false;
		}
	}
	
	public GameObject inkSplashEffectObject;
	public GameObject hudObject;
	public GameObject profilePanel;

	
	void initTouchKit() {
		
		// On iPhone, a tap must use exactly one touch.
		TKTapRecognizer recognizer = new TKTapRecognizer();
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			recognizer.numberOfTouchesRequired = 1;
		}
		
		recognizer.gestureRecognizedEvent += (r)=>
		{
			onTap();
		};
		
		TouchKit.addGestureRecognizer(recognizer); 

		// On iPhone, panning needs at least two fingers, which keeps one-finger taps from moving
		// the camera.
		TKPanRecognizer panrecognizer = new TKPanRecognizer(0.5f);
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			panrecognizer.minimumNumberOfTouches = 2;
		}
		
		panrecognizer.gestureRecognizedEvent += (r)=>
		{
			onPan(panrecognizer);
		};
		
		panrecognizer.gestureCompleteEvent += (r)=>
		{
			isFirstPan = true;
		};
		
		TouchKit.addGestureRecognizer(panrecognizer);

		TKPinchRecognizer pinchrecognizer = new TKPinchRecognizer();
		pinchrecognizer.gestureRecognizedEvent += (r)=>
		{
			// Pinch zoom obeys the same tap stamp and tutorial gate as the other gestures.
			if (ignoreThisTap) return;
			if (!noTutorialsArePlaying()) return;

			// Moves the camera along its forward axis by the pinch change times cameraZoomSpeed.
			this.updateCameraPosition(Camera.main.transform.localPosition + pinchrecognizer.deltaScale*cameraZoomSpeed*Camera.main.transform.forward);
		};
		
		TouchKit.addGestureRecognizer(pinchrecognizer);
	}
	
	public UIWelcomePanel welcomePanel;
	public Canvas notScaledCanvas;
	public void setIgnoreThisTap() {
		MapScreen.lastTapTimestamp = Time.time;
	}
	
	void onTap() {

		// A tap is dropped while the carousel, settings, profiles or a screen transition is
		// active, or when a tap was already consumed this frame.
		if (cardCarousel.isCurrentlyActive) return;
		if (ignoreThisTap) return;
		if (settingsPanel.activeSelf) return;
		if (UIProfiles.isProfileScreenVisible()) return;
		if (isScreenTransitionInProgress) return;

		// Stamps the frame so other handlers that check ignoreThisTap skip this frame.
		setIgnoreThisTap();
		isFirstTime = false;
		
		// Ray tracing
		bool foundObject;
		// Tutorials get the tap first; the 3D scene sees it only when no tutorial is still running
		// afterwards.
		foundObject = handleTapTutorials();
		if (foundObject) return;

		foundObject = handleTapIn3DScene();
		if (foundObject) return;
	}

	GameObject[] frustumPlanes;
	bool noTutorialWasPlaying = true;
	void onPan(TKPanRecognizer recognizer) {
		if (cardCarousel.isCurrentlyActive) return;
		if (ignoreThisTap) return;
		if (settingsPanel.activeSelf) return;
		if (UIProfiles.isProfileScreenVisible()) return;
		if (isScreenTransitionInProgress) return;

		// Any pan closes open node panels, even the first event that does not move the camera.
		hideInfoPanel();
		// The camera moves against the finger, with screen y mapped to world z: a delta of (10, 5)
		// at speed 1 moves it by (-10, 0, -5).
		if (!isFirstPan && !cardCarousel.isCurrentlyActive && !settingsPanel.activeSelf && !isScreenTransitionInProgress && noTutorialsArePlaying() && !wantToPlayTutorial.activeSelf)
		    updateCameraPosition(Camera.main.transform.localPosition - new Vector3(recognizer.deltaTranslation.x*cameraPanSpeed, 0, recognizer.deltaTranslation.y*cameraPanSpeed));
		isFirstPan = false;
	}
	
	private bool handleTapTutorials() {
		// handle tutorial in MapScreen
		if (tutorials != null) {
			// Advances every running tutorial that is waiting for a button press.
			tutorials.filter(tutorial => tutorial != null && tutorial.isCurrentlyRunning() && tutorial.awaitingButtonPress()).forEach(tutorial => tutorial.buttonPressed());
			// The tap counts as handled while any tutorial is still running, so it does not reach
			// the scene.
			if (!noTutorialsArePlaying()) return true;
		}
		return false;
	}
	
	private bool handleTapIn3DScene() {
		// in 3D space
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit info;
		// Raycasts up to 5000 units from the pointer position through the main camera.
		bool didHit = Physics.Raycast(ray, out info, 5000f);
		bool didHandledTap = false;
		
		if (didHit) {
			GameObject tappedObject = info.transform.gameObject;
			
			// The chain of || stops at the first handler that returns true, so the order sets
			// priority: card pile, ankh, scrolls, then nodes.
			didHandledTap = didHandledTap || handleTapCardPile(tappedObject);
			didHandledTap = didHandledTap || handleTapOnAnkh(tappedObject);
			didHandledTap = didHandledTap || handleTapOnScrolls(tappedObject);
			didHandledTap = didHandledTap || handleTapOnNodes(tappedObject);
			
			if (didHandledTap) {
				AudioManager.PlaySfx(AudioClips.Click);
				return true;
			}
		}
		return false;
	}
	
	private bool handleTapCardPile(GameObject tappedObject) {
		
		// The card pile is recognized only by the object name "LastUnlockedCard".
		if (tappedObject.name != "LastUnlockedCard") return false;
		
		MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.CardPile, 2f);
		cardCarousel.toggleCarousel();
		shopToggleButton.ToggleStoreUI(false);
		return true;
	}
	
	private bool handleTapOnAnkh(GameObject tappedObject) {
		if (tappedObject.name != "ankh") return false;
		return false;
	}
	
	private bool handleTapOnScrolls(GameObject tappedObject) {
		
		foreach(MapLocation mapLocation in mapLocations) {
			if (tappedObject == mapLocation.scrollObject) {
				
				// The lock state is read from the lock object's visibility set in initScene,
				// matching names exactly.
				bool locationLocked = locationLocks.first(lo => { return lo.locationName == mapLocation.locationName; }).lockObject.activeSelf;
				if (locationLocked)
				{
					Debug.Log("This location is locked!");
					return true;
				}

				// Locked taps and publisher-build taps still return true, so they consume the tap
				// and play the click sound.
				if (isPublisherBuild) {
					Debug.LogError("PUBLISHER BUILD - ony one location available");
					return true;
				}

				// Tapping the scroll of the current location consumes the tap without a switch.
				if (currentLocation != mapLocation.locationName)
					StartCoroutine(switchToLocation(mapLocation.locationName));
				return true;
			}
		}        
		return false;
	}
	
	private bool handleTapOnNodes(GameObject tappedObject) {

		bool didHandledTap = false;
		
		// qid runs in step with the node array, so node i is paired with levels[i].
		int qid = 0;
		int mapIndex = getLocationIndex(MapScreen.currentLocation);
        MapNode[] nodes = mapLocations[mapIndex].mapNodes;
		foreach (MapNode mapNode in nodes) {
			if (tappedObject == mapNode.gameObject) {
				
				// Any node tap switches the UI back to map mode first.
				this.mapToggleButton.onMapToggle(true);
				
				// Unlocked node: the camera flies there over 2 seconds, its panel opens, and later
				// automatic panel opening in showNodes is suppressed.
				if (!levels[qid].isLocked) {
					MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.LastUnlockedNode, GetNodePosition(qid), null, 2f);
					
					mapNode.getNodeBase().onClick(levels[qid]);
					alreadyClickedANode = true;
				} 
				else
				{
					// Cancelling with completion first lets any earlier shake restore its start
					// position before the new start is captured.
					LeanTween.cancel(mapNode.gameObject, true);
					Vector3 startPos = mapNode.transform.localPosition;
					MapNode copyNode = mapNode;
					LeanTween.value(copyNode.gameObject, 0, 1, 0.75f).setOnUpdate(delegate(float f)
                    {
                        Vector3 _x = new Vector3(startPos.x, startPos.y, startPos.z);
                        // The offset sin(f * 6π) * 20 gives three full swings of 20 units over
                        // 0.75 seconds, and completion restores the exact start position.
                        _x.x = _x.x + Mathf.Sin(f * Mathf.PI * 6) * 20;
                        copyNode.transform.localPosition = _x;
                    }).setOnComplete(delegate() { copyNode.transform.localPosition = new Vector3(startPos.x, startPos.y, startPos.z); });
				}
				didHandledTap = true;
			} else {
				// Every node other than the tapped one closes its panel.
				mapNode.getNodeBase().transitionIn();
			}
			
			qid++;
		}
		return didHandledTap;
	}
	
	void checkForScrollWheel() {
		if (isShop) return;
		if (!noTutorialsArePlaying()) return;
		if (settingsPanel.activeSelf) return;
		if (this.cardCarousel.isCurrentlyActive) return;
		
		// Scroll-wheel zoom runs only in map mode and when no tutorial, settings or carousel is
		// active.
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (Mathf.Abs(scroll) > 0) {
			this.updateCameraPosition(Camera.main.transform.localPosition + scroll*cameraZoomSpeed*Camera.main.transform.forward);
		}
	}
	
	void updateCameraPosition(Vector3 newPosition) {

		// While the camera rests on the location selection view, the first move request is
		// dropped; instead the camera returns to the overview position, since GetNodePosition(-1)
		// falls back to cameraOverviewTransform.
		if (MapScreenCameraController.currentTarget == MapScreenCameraController.CameraTargets.LocationSelection) {

			MapScreenCameraController.currentTarget = MapScreenCameraController.CameraTargets.NotSet;
			MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.LastUnlockedNode, GetNodePosition(-1), null, 0.75f);

			return;
		}

		// Clearing the target marks the camera as under manual control.
		MapScreenCameraController.currentTarget = MapScreenCameraController.CameraTargets.NotSet;
		
		Vector3 oldPosition = Camera.main.transform.localPosition;
		bool DEBUG_FRUSTUM = false;
		
		Vector3 center = new Vector3(215, 0, -271);
		Vector3 size = new Vector3(500, 1, 500);
        Plane[] frustumPlanesOrg = GeometryUtility.CalculateFrustumPlanes(Camera.main);

        Vector3[] pts = new Vector3[] {
            new Vector3(center.x - size.x / 2, center.y, center.z + size.z / 2),
            new Vector3(center.x + size.x / 2, center.y, center.z + size.z / 2),
            new Vector3(center.x, center.y, center.z - size.z / 2),
            new Vector3(center.x, center.y, center.z + size.z / 2),
        };

        if (DEBUG_FRUSTUM && frustumPlanes == null) {
			frustumPlanes = new GameObject[4];
			for (int ii=0;ii<4;ii++) {
				frustumPlanes[ii] = GameObject.CreatePrimitive(PrimitiveType.Plane);
				frustumPlanes[ii].name = "Plane " + ii;
			}
		}
		// Clamps each axis between cameraBounds.min and max.
		Camera.main.transform.localPosition = Vector3.Max(this.cameraBounds.min, Vector3.Min(this.cameraBounds.max, newPosition));
		
		// Crossing shopMapBoundaryX switches between store and map modes; the test uses the
		// requested position before clamping.
		if (newPosition.x < shopMapBoundaryX && !isShop && shopToggleButton != null) {
			shopToggleButton.onStoreToggle();
		}
		else if (newPosition.x > shopMapBoundaryX && isShop && mapToggleButton != null)
		{
			mapToggleButton.onMapToggle(true);
		}
	}
	
	void loadLevel(int level) {
		MainGameScreen.currentLevel = LevelManager.loadLevel(levels[level]);
		this.OnFadeOutComplete("MainGame");
	}
	
	bool firstUpdate = true;

	bool IsIntroAnimationPlayed()
	{
		// Returns isFirstTime, so it is true only on a first visit.
		return isFirstTime;
	}
	
	/// <summary>
	/// Drops the nodes without the camera pan.
	/// </summary>
	public void showNodesCalledExternally() {
		StartCoroutine(showNodes(false));
	}
	
    float mapDropdownLastPlayedTime = -1;

	IEnumerator showNodes(bool panCamera = true) {
		
        
        // When the summary is for the level just before the last unlocked one, the road stops one
        // node short and the last node is force-locked so UnlockRoadToNextNode can animate it. For
        // example, with a last unlocked index of 4 and a summary level of 3, the road ends at
        // control point 3.
        bool dontUnlockLastLevelYet = noTutorialsArePlaying() && MapScreen.nextGameSummaryToShow != null && MapScreen.nextGameSummaryToShow.levelNumber == lastUnlockedLevel - 1;
		// A negative control point value leaves the unlocked length unchanged.
		float unlockedLength = road.getControlPointU(dontUnlockLastLevelYet ? lastUnlockedLevel - 1 : lastUnlockedLevel);
		if (unlockedLength >= 0) {
			this.setRoadUnlockedLength(unlockedLength);
		}
		
		int levelNumber = 0;
		
		// play intro!
		if (currTime < 0 && IsIntroAnimationPlayed()) {
			// On a first visit, the remaining intro delay is waited out (for example 2 seconds
			// when currTime is -2); setting currTime to 0 then starts the map dissolve in Update.
			yield return new WaitForSeconds(-currTime);
		}
		// Starts the clock that updateMapTransformation divides by the dissolve time.
		currTime = 0;
		
		int lastLocationIndex = this.getLocationIndex(currentLocation);
		MapNode[] mapNodes = this.mapLocations[lastLocationIndex].mapNodes;
		
		// If the camera controller has already moved, no pan happens here.
		if (MapScreenCameraController.alreadyMoved)
		{
			panCamera = false;
		}
        
		// Copies the animation camera's pose so the later switch to the interactive camera does
		// not jump.
		if (IsIntroAnimationPlayed() && !storeTutorialWasPlayed && panCamera) {
			interactiveCamera.transform.position = animationCamera.transform.position;
			interactiveCamera.transform.forward = animationCamera.transform.forward;
		}

		// With no summary pending, the camera zooms to the last unlocked node: 8 seconds on a
		// first visit, otherwise 4.
		if (panCamera && MapScreen.nextGameSummaryToShow == null) {
			animationCamera.gameObject.SetActive(false);
			interactiveCamera.gameObject.SetActive(true);
			
			// Duration in seconds for the camera zoom.
			float zoomInDuration = (IsIntroAnimationPlayed()) ? 8 : 4;
			MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.LastUnlockedNode, GetNodePosition(GetLastUnlockedLevelIndex()), null, zoomInDuration);
		}
        
		foreach (MapNode mapNode in mapNodes) {

			// Nodes beyond the number of levels stay hidden.
			if (levelNumber >= levels.Count)
				break;
			
			// The last unlocked node either stays force-locked until its road animates, or gets
			// its highlight at once.
			if (levelNumber == lastUnlockedLevel) {
				if (dontUnlockLastLevelYet) {
					mapNode.setForceLocked(true);
				} else {
					mapNode.enableGodRay(true);
				}
			}
            
            if (noTutorialsArePlaying() && MapScreen.nextGameSummaryToShow != null && MapScreen.nextGameSummaryToShow.levelNumber == levelNumber)
            {
				mapNode.getNodeBase().showGameSummary(nextGameSummaryToShow, previousLevelInfo);
            }

            // The drop sound plays at most once per frame, so nodes activated together in one
            // frame share a single sound.
            if (mapDropdownLastPlayedTime != Time.time)
            {
                AudioManager.PlaySfx(AudioClips.MapNodeDropdown);
                mapDropdownLastPlayedTime = Time.time;
            }

			mapNode.setLevelInfo(levels[levelNumber]);
			mapNode.setLevelNumber(levelNumber);
			// On a first visit the node's Animator is enabled; the empty catch covers node bases
			// without one.
			if (IsIntroAnimationPlayed()) {
				try
				{
					mapNode.getNodeBase().GetComponent<Animator>().enabled = true;
				}
				catch 
				{
				}
			}
			
			mapNode.gameObject.SetActive(true);
			
			levelNumber++;
			
			// Drops are staggered only on a first visit; otherwise all nodes appear in the same
			// frame.
			if (IsIntroAnimationPlayed()) {
				yield return new WaitForSeconds(delayBetweenDropsTime);
			}
		}
		// Marks the node drop as complete.
		this.isNodeAnimationDone = true;
        
		// With no tutorial running and no node clicked yet, the last unlocked node's panel opens,
		// on a first visit or when no summary is pending.
		if (noTutorialsArePlaying()) {
			if (isFirstTime || MapScreen.nextGameSummaryToShow == null) {
				if (!alreadyClickedANode) {
					int index = GetLastUnlockedLevelIndex();
					if (index >= 0)
						mapNodes[index].getNodeBase().onClick(levels[index]);
				}
			}
		}
		
		isFirstTime = false;
		
		// The pending summary is shown once: the camera flies to its node and the static field is
		// cleared.
		if (panCamera && MapScreen.nextGameSummaryToShow != null) {
            animationCamera.gameObject.SetActive(false);
            interactiveCamera.gameObject.SetActive(true);

			Vector3 nodePos = GetNodePosition(nextGameSummaryToShow.levelNumber);
        	// The node position is read before the field is cleared.
        	MapScreen.nextGameSummaryToShow = null;
            MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.LastUnlockedNode, nodePos, null, 2f);
		}
		
		yield return null;
	}
	
	public int GetLastUnlockedLevelIndex() {
		return lastUnlockedLevel;
	}
	
	public Vector3 GetNodePosition(int nodeIndex) {
		int lastLocationIndex = this.getLocationIndex(MapScreen.currentLocation);
		MapNode[] mapNodes = this.mapLocations[lastLocationIndex].mapNodes;
		// Returns the node's world position, or the overview transform's position for -1, an
		// out-of-range index or a missing node.
		if (nodeIndex >= 0 && nodeIndex < mapNodes.Length && mapNodes[nodeIndex] != null) {
			return mapNodes[nodeIndex].transform.TransformPoint(Vector3.zero);
		}
		return this.cameraOverviewTransform.position;
	}

	public IEnumerator switchToLocation(string newLocation) {

		// Any pending summary belongs to the old location, so it is dropped.
		nextGameSummaryToShow = null;

		int currLocationIndex = this.getLocationIndex(MapScreen.currentLocation);
		int nextLocationIndex = this.getLocationIndex(newLocation);
		// An unknown location name leaves everything unchanged.
		if (nextLocationIndex >= 0) {
			MapLocation currMapLoc = this.mapLocations[currLocationIndex];
			MapLocation nextMapLoc = this.mapLocations[nextLocationIndex];

			// animate changes in matsScroll, matsMarkers, matsNodes, matsRoad
			this.setMapTextures(currMapLoc.mapTexture, nextMapLoc.mapTexture);
			// Ratio 0 and currTime 0 make Update dissolve the plane from the old texture to the
			// new one over mapTextureDissolveTime.
			this.setMaterialDissolveRatio(getMapPlaneMaterial(), 0);
			currTime = 0;

			// Released before currentLocation changes, so the old location's nodes are the ones
			// unbound.
			releaseCurrentLocationNodeBases();

			// material animation
			if (SceneQualitySetting.isHighQualitySetting()) {
				// At high quality, the old scroll fades out while the new one fades in.
				StartCoroutine(this.dissolveMaterial(currMapLoc.scrollObject.GetComponent<Renderer>().material, 1f, 0f, this.mapTextureDissolveTime));
				StartCoroutine(this.dissolveMaterial(nextMapLoc.scrollObject.GetComponent<Renderer>().material, 0f, 1f, this.mapTextureDissolveTime));
			} else {
				// disable scrollObject because shaders are not active.
				nextMapLoc.scrollObject.SetActive(false);
			}
			// The old scroll stays active while its location object is hidden.
			currMapLoc.scrollObject.SetActive(true);
			currMapLoc.gameObject.SetActive(false);
			nextMapLoc.gameObject.SetActive(true);
			
			// save last location to prefs
			PlayerPrefs.SetString("_profile"+Profiles.currentActiveProfileIndex+"_lastLocation", newLocation);
			// Persists the choice per profile so checkCurrentLocation restores it on the next
			// load.
			PlayerPrefs.Save();
			
			// load level info for the new location
			currentLocation = newLocation;
			// Needs currentLocation set to the new name; initLevels then recomputes
			// lastUnlockedLevel for it.
			assignNodeBasesToCurrentLocation();
			initLevels();

			this.road.mapLocation = nextMapLoc;
			this.road.RecreateRoadMesh();

			// When the camera arrives, the last unlocked node's panel opens, provided an index was
			// found.
			MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.LastUnlockedNode, GetNodePosition(GetLastUnlockedLevelIndex()),  () => {
				int lastLocationIndex = this.getLocationIndex(MapScreen.currentLocation);
				MapNode[] mapNodes = this.mapLocations[lastLocationIndex].mapNodes;
				if (GetLastUnlockedLevelIndex() != -1)
				{
					hideInfoPanel();
					mapNodes[GetLastUnlockedLevelIndex()].getNodeBase().onClick(levels[GetLastUnlockedLevelIndex()]);
				}
			}, 1f);
			// The coroutine ends only after the node drop for the new location finishes.
			yield return StartCoroutine(showNodes());
		}
		yield return null;
	}
	
	void OnFadeOutComplete(object level) {
		// The parameter is cast to string and must name a scene in the build.
		Application.LoadLevel((string)level);
	}
	
	public void onCheatGive5Gems() {
		GameController.player.wallet += 5;
		// Finds the store panel by object name to refresh the wallet display.
		GameObject.Find("StorePanel").GetComponent<UIStore>().updateWallet();
	}
	
	public void onCheatUnlockCurrentStoreItem() {
	}
	
	public void onCheatResetProgress() {		
		// Deletes every PlayerPrefs key, including other profiles' keys, before resetting the
		// in-memory state.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();

		GameController.player.wallet = 0;

		GameObject.Find("StorePanel").GetComponent<UIStore>().updateDetailsPanel();
		GameObject.Find("StorePanel").GetComponent<UIStore>().updateWallet();

		// Static flags survive the reload, so they are reset here to replay the intro.
		isFirstTime = true;
		UIAnimationQueue.mapIntroAlreadyShown = false;
		TouchKit.removeAllGestureRecognizers();

		for (int ii=0;ii<6;ii++) {
			Profiles.deleteSlotContents(0);
		}
		Profiles.setActiveSlot(0);
		TouchKit.removeAllGestureRecognizers();

		// Picks the index of the quality level named "Performance", or 0 if none has that name.
		int performanceQualityLevel = 0;

		// find perfromance quality level
		for (int ii=0;ii<QualitySettings.names.Length;ii++) {
			if (QualitySettings.names[ii] == "Performance") {
				performanceQualityLevel = ii;
			}
		}
		// The second argument also applies the expensive changes of the quality level.
		QualitySettings.SetQualityLevel(performanceQualityLevel, true);

		GameObject.Find("InkSplash").GetComponent<InkSplashEffect>().loadScene("MapScreen");
		// Puts the HUD back in camera space; Update switches it to overlay again after the camera
		// handover.
		Instance.hudObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		settingsPanel.SetActive(false);
	}
	
	public void onUnlockAllLocations() {
		// Unlocks every level in every location and gives each a time of 10, so the played-level
		// counts treat it as played.
		LevelManager.getLocations().ToArray().forEach(loc => {
			LevelManager.getLevelInfosByLocation(loc).ToArray().forEach(lvl => {
				LevelManager.unlockLevel(lvl.location, lvl.levelNumber);
				// A non-zero time alone is enough for the played-level counts used to unlock
				// locations.
				lvl.timeNeeded = 10;
				LevelManager.updateLevelInfo(lvl, false);
			});
		});
		// Saves the level data, then flushes PlayerPrefs.
		LevelManager.save();
		PlayerPrefs.Save();
		
		GameController.store.unlockAfterLevelPlayed();
		
		GameObjectExtensions.Destroy(GameObject.Find("InkSplash"));
		// Gesture recognizers are removed before the reload so the new scene's Awake registers a
		// single set.
		TouchKit.removeAllGestureRecognizers();
		Application.LoadLevel("MapScreen");
	}
	
	public void onUnlock5LevelInThisLocation() {
		
		// Unlocks up to five levels in the current location that have neither stars nor time.
		LevelInfo[] locInfos = LevelManager.getLevelInfosByLocation(MapScreen.currentLocation).ToArray();
		int counter = 0;
		locInfos.forEach(lvl => {
			// Already played levels are skipped and do not count toward the five.
			if (lvl.numStars > 0 || lvl.timeNeeded > 0 || counter >= 5) return;
			LevelManager.unlockLevel(lvl.location, lvl.levelNumber);
			lvl.timeNeeded = 10;
			LevelManager.updateLevelInfo(lvl, false);
			counter++;
		});
		LevelManager.save();
		PlayerPrefs.Save();
		
		GameObjectExtensions.Destroy(GameObject.Find("InkSplash"));
		TouchKit.removeAllGestureRecognizers();
		Application.LoadLevel("MapScreen");
	}
	
	float focusDuration = 2f;
	public IEnumerator UnlockRoadToNextNode(int nodeIndex, bool playNextNode) {
		if (nodeIndex <= 0) {
			yield return null;
		}
		
		// Animates only when the node is the last unlocked one, as held back by showNodes'
		// force-lock.
		if (nodeIndex == lastUnlockedLevel) {
			float focusTimer = 0f;
			
			// tween
			float length1 = road.getControlPointU(nodeIndex - 1);
			// The road tweens between the control points of the previous node and this one.
			float length2 = road.getControlPointU(nodeIndex);
		
			// play road sound
			AudioManager.PlaySfx(AudioClips.MapRoadIsBeingDrawn);
			
			while (focusTimer < focusDuration) {
				focusTimer += Time.deltaTime;
				
				// At 1 second of 2 the ratio is 0.5; the cubic ease-in-out keeps the midpoint at
				// 0.5, with slower starts and ends.
				float tweenRatio = Mathf.Min(focusTimer/focusDuration, 1);
				// Eases the ratio with a cubic ease-in-out curve.
				tweenRatio = Easing.Cubic.easeInOut(tweenRatio);
				
				this.setRoadUnlockedLength(length1*(1-tweenRatio) + tweenRatio*length2);
				
				yield return null;
			}
			// stop road sound
			AudioManager.stop(AudioClips.MapRoadIsBeingDrawn);
			
			// set unlocked node to appear
			int lastLocationIndex = this.getLocationIndex(MapScreen.currentLocation);
			MapNode node = this.mapLocations[lastLocationIndex].mapNodes[nodeIndex];
            // Moves the node's summary panel up one level in the hierarchy before the node is
            // unlocked.
            node.getNodeBase().nodeSummaryPanel.transform.parent = node.getNodeBase().nodeSummaryPanel.transform.parent.parent;
			// Clears the force-lock, highlights the node and shakes it.
			node.setForceLocked(false);
			node.enableGodRay(true);
			node.doNodeShake();
		}
		
		// When the next node should play, open panels close and the node's panel opens.
		if (playNextNode) {
			hideInfoPanel();
			int lastLocationIndex = getLocationIndex(MapScreen.currentLocation);
			MapNode node = this.mapLocations[lastLocationIndex].mapNodes[nodeIndex];
			node.getNodeBase().onClick(levels[nodeIndex]);
		}
		
		yield return null;
	}

	public void goToNextNode(int nodeIndex, bool playNextNode) {
		if (playNextNode) {
			// When the next node will play, the camera flies to it over 2 seconds alongside the
			// road animation.
			MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.LastUnlockedNode, GetNodePosition(nodeIndex), () =>
			{}
			, 2f);
		}

		// Runs the road animation as a coroutine on this object.
		StartCoroutine(UnlockRoadToNextNode(nodeIndex, playNextNode));
	}
	
	
	public void goToLocationSelection() {
		// Ignored while the profiles screen or settings is open.
		if (UIProfiles.isProfileScreenVisible() || MapScreen.Instance.settingsPanel.activeSelf) return;
		setIgnoreThisTap();
		// Stops showNodes from opening a node panel on its own after the camera moves away.
		alreadyClickedANode = true;
		MapScreenCameraController.transitionCameraTo(MapScreenCameraController.CameraTargets.LocationSelection, 2f);
        hideInfoPanel();
	}
	
	public void hideInfoPanel() {
		// Calls transitionIn on every node base in the current location, which needs them bound by
		// assignNodeBasesToCurrentLocation.
		int lastLocationIndex = getLocationIndex(MapScreen.currentLocation);
		MapNode[] mapNodes = this.mapLocations[lastLocationIndex].mapNodes;
		foreach (MapNode mapNode in mapNodes) {
			// Calls transitionIn on this node's base.
			mapNode.getNodeBase().transitionIn();
		}
	}
	
	public void openSettings() {
		hideInfoPanel();
		if (noTutorialsArePlaying()) {
			cardCarousel.carouselNewState(false);
			cardCarousel.setCameraBlur(true);
		}
		
		notScaledCanvas.enabled = false;
		notScaledCanvas.enabled = true;
		// Stamps the tap so the same tap that opened settings does not reach the scene.
		settingsPanel.SetActive(true);
		setIgnoreThisTap();
	}
	
	public void closeSettings() {
		if (noTutorialsArePlaying()) {
			cardCarousel.carouselNewState(false);
			cardCarousel.setCameraBlur(false);
		}
		settingsPanel.SetActive(false);
		settingsPanel.GetComponent<UISettingsPanel>().hideAlphas();
		setIgnoreThisTap();
	}
	
	public void onExitClick() {
		// Application.Quit has no effect in the editor.
		Application.Quit();
		wantToExitPanel.SetActive(false);
	}
	
	public GameObject wantToExitPanel;
	public void onStayClick() {
		// Removes the blur only when no tutorial is running, matching showExitPanel, which adds it
		// only then.
		wantToExitPanel.SetActive(false);
		if (noTutorialsArePlaying()) {
			cardCarousel.setCameraBlur(false);
		}
	}
	
	public GameObject wantToPlayTutorial;
	
	public void onWorkaroundWipeoutDBClick() {
		// Clears the static flag so the next Awake does not show the panel again, then runs the
		// full progress reset.
		levelWorkAroundFix = false;
		levelWorkAroundFixPanel.SetActive(false);
		onCheatResetProgress();
	}
	
	public void showExitPanel() {
		// The exit dialog does not open over settings.
		if (settingsPanel.activeSelf)	return;
		if (noTutorialsArePlaying()) {
			shopToggleButton.onMapToggle(false);
			cardCarousel.carouselNewState(false);
			cardCarousel.setCameraBlur(true);
		}
		
		wantToExitPanel.SetActive(true);
	}
	
	public void showProfiles() {
		profilePanel.SetActive(true);
	}
	
	public SceneQualitySetting sceneQualitySetting;

	
	public void confirmName(InputField input) {
		// Trims the name and strips every "@;@" sequence before storing it for the active profile.
		Profiles.setProfileName(Profiles.currentActiveProfileIndex, input.text.Trim().Replace("@;@", string.Empty));
	}
}

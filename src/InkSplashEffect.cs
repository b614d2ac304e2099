/*
 * Runs an ink-splash loading transition across a scene change. loadScene starts loadInternal,
 * which fades a background in after one second, then after three seconds begins an asynchronous
 * load with activation held back. Update releases activation once the load reaches 0.9 progress
 * and a further delay has passed, then removeInk fades the backgrounds, particles and level info
 * panel out and destroys this object. When isFromMapScreen is set, the current level's background,
 * glow and level info panel join both fades. createNewSplash and createPS build the particle
 * clones that removeInk later fades and destroys.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RSG;

public class InkSplashEffect : MonoBehaviour {

	/// <summary>
	/// Number of background ink pieces; createPS also compares against this value to tell
	/// background pieces from splat pieces.
	/// </summary>
	private const int PIECES_BG = 16;
	private const int PIECES_Splats1 = 12;
	
	public ParticleSystem ps;
	public ParticleSystem psSplat;
	public Camera camera;
	public SpriteRenderer background;
	
	public bool isFromMapScreen;
	public SpriteRenderer levelInfoPanel;
	public SpriteRenderer levelInfoHiding;
	public MapNodeBase node;
	public SpriteRenderer clearBG;
	public SpriteRenderer glow2;
	
	/// <summary>
	/// Particle clones made by createPS; removeInk destroys them once its particle fade finishes.
	/// </summary>
	private List<GameObject> clones = new List<GameObject>();
	
	private AsyncOperation async;
	private bool _isTransitioning = false;
	
	/// <summary>
	/// Earliest Time.time at which Update may activate the loaded scene.
	/// </summary>
	private float t;
	/// <summary>
	/// Set once Update has released activation, so the finishing sequence starts only once per
	/// load.
	/// </summary>
	private bool loadingDoneCheck;
	
	public void loadScene(string scene)
	{
		StartCoroutine (loadInternal (scene));
	}
	
	public bool isTransitioning
	{
		get {
			return _isTransitioning;
		}
	}
	
	IEnumerator loadInternal (string scene)
	{
		// Calls made while a transition is running do nothing until Update's completion callback
		// clears the flag.
		if (!_isTransitioning)
		{
			// Only a load into MainGame keeps the level info panel and level background in the
			// fades.
			if(scene != "MainGame")
			{
				isFromMapScreen = false;
			}
			_isTransitioning = true;
			
			// Fade in background
			Invoke("fadeBackgroundIn", 1f);
			
			yield return new WaitForSeconds (3f);
			
			// Activation waits at least three more seconds, so the scene switches no sooner than
			// six seconds after loadScene.
			t = Time.time + 3f;
			loadingDoneCheck = false;
			async = Application.LoadLevelAsync (scene);
			// Holding activation keeps the old scene visible; Unity then stops reporting progress
			// at 0.9, which is the threshold Update waits for.
			async.allowSceneActivation = false;
			yield return async;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(async != null && async.progress >= 0.9f && Time.time > t && !loadingDoneCheck)
		{
			loadingDoneCheck = true;
			async.allowSceneActivation = true;
			// Destroying this object and clearing the state only after the fade lets the ink stay
			// on screen over the new scene; DontDestroyOnLoad in Start keeps the object alive
			// through the switch.
			removeInk(() => {
				this.gameObject.Destroy();
				_isTransitioning = false;
				async = null;
			});
		}
	}
	
	void showInk()
	{
		for (int x = 0; x < PIECES_BG; x++) {
			StartCoroutine(createNewSplash(x, 0));
		}
		for (int x = 0; x < PIECES_Splats1; x++) {
			StartCoroutine(createNewSplash(x, 1));
		}
	}

	// Use this for initialization
	void Start () {
	
		DontDestroyOnLoad (gameObject);
	}
	
	void fadeBackgroundIn()
	{
		background.gameObject.SetActive (true);
		
		
		if (isFromMapScreen)
		{
			// The sprite path is built from the current level's location, so
			// MainGameScreen.currentLevel must be set before the fade starts.
			clearBG.sprite = Resources.Load<Sprite>("UI/backgrounds/" + MainGameScreen.currentLevel.location + "/background");
			clearBG.gameObject.SetActive(true);
		}
		
		fadeInLevelInfo ();
		
		LeanTween.value (gameObject, 0, 1, 2f).setEase (LeanTweenType.easeInQuad).setOnUpdate ((float f) => {
			// Update background and stuff
			background.color = background.color.withAlpha(f);
			
			if(isFromMapScreen){
				clearBG.color = clearBG.color.withAlpha(f);
			 	// The glow rises only to a small fraction of full alpha, scaled by the same tween
			 	// value f.
			 	glow2.color = glow2.color.withAlpha(0.023529412f * f);
			}
		}).asPromise ().Then (() => background.gameObject.FindChildByName ("LoadingText").SetActive (true));
	}
	
	IPromise fadeInLevelInfo()
	{
		// Returns null when not coming from the map; fadeBackgroundIn ignores the result either
		// way.
		if(!isFromMapScreen)
		{
			return null;
		}
		
		setupLevelInfoPanel ();
		
		levelInfoHiding.gameObject.SetActive (false);
		levelInfoPanel.gameObject.SetActive (true);
		
		levelInfoPanel.color = levelInfoPanel.color.withAlpha(0f);
		// The panel grows from zero back to its target scale.
		var targetScale = levelInfoPanel.transform.localScale;
		levelInfoPanel.transform.localScale = Vector3.zero;
		LeanTween.scale (levelInfoPanel.gameObject, targetScale, 2f).setEase (LeanTweenType.easeInOutSine);

		
		// The hiding sprite fades from 1 to 0 over one second while the panel gets the complement,
		// e.g. f = 0.25 gives hiding 0.25 and panel 0.75.
		return LeanTween.value (levelInfoHiding.gameObject, 1f, 0f, 1f).setEase (LeanTweenType.easeInSine).setOnUpdate ((float f) => {
			// Update background and stuff
			levelInfoHiding.color = levelInfoHiding.color.withAlpha(f);
			levelInfoPanel.color = levelInfoPanel.color.withAlpha(1f - f);
		}).asPromise ();
	}
	
	private void setupLevelInfoPanel()
	{
		var viewMode = levelInfoPanel.transform.FindChild ("GameModeName").GetComponent<TextMesh> ();
		var viewModeDesc = levelInfoPanel.transform.FindChild ("GameModeDesc").GetComponent<TextMesh> ();
		Level lvl = MainGameScreen.currentLevel;
		
		// Name and description are looked up by keys built from the lower-cased game mode; the
		// description's placeholders are filled with the level's star1 and maximumTimeToFinish
		// values.
		string modeDescription = Localization.localize ("gamemodes." + lvl.gameMode.ToString ().ToLower () + ".description");
		modeDescription = modeDescription.Replace ("{{minimumAmountMatchesNeeded}}", lvl.star1 + "");
		modeDescription = modeDescription.Replace ("{{timelimit}}", lvl.maximumTimeToFinish + "");
		modeDescription = UILevelCompletion.resolveTextSize (modeDescription, 42);
		viewModeDesc.text = modeDescription;
		viewMode.text = Localization.localize ("gamemodes." + lvl.gameMode.ToString ().ToLower () + ".name");
		StartCoroutine (updateNodeInfo (lvl));
	}
	
	IEnumerator updateNodeInfo(Level lvl){
		// The node is configured only after the end of the current frame.
		yield return new WaitForEndOfFrame ();
		node.setupForGameMode(lvl.gameMode);
		// Level numbers are stored from zero and shown from one, e.g. number 0 shows 1.
		node.levelNumberText.text = (lvl.number + 1) + "";
		node.levelNumberText.gameObject.SetActive (true);
		yield return null;
	}
	
	IPromise fadeOutLevelInfo()
	{
		LeanTween.value (levelInfoPanel.gameObject, 1, 0, 0.75f).setOnUpdate ((float f) => {
			levelInfoPanel.color = levelInfoPanel.color.withAlpha(f);
		});
		// The alpha fade takes 0.75 s, but the returned promise follows the 2 s move, one unit
		// down and five along z, so callers resume after the move ends.
		return LeanTween.moveLocal(levelInfoPanel.gameObject,levelInfoPanel.transform.localPosition+ new Vector3(0,-1,5), 2f).setEase (LeanTweenType.easeInOutSine).asPromise();
	}
	
	void fadeBackgroundOut()
	{
		background.gameObject.FindChildByName ("LoadingText").SetActive (false);
		LeanTween.value (gameObject, 1, 0, 2f).setEase (LeanTweenType.easeOutExpo).setOnUpdate ((float f) => {
			// Update background and stuff
			background.color = background.color.withAlpha(f);
			
			if(isFromMapScreen){
				clearBG.color = clearBG.color.withAlpha(f);
			 	glow2.color = glow2.color.withAlpha(0.023529412f * f);
			}
		});
	} 
	
	
	public void removeInk(Action onComplete = null)
	{
		// Fade out background
		fadeBackgroundOut ();
		ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
		// Each child particle system gets its own 2 s tween that rewrites the alpha of every live
		// particle on each update, e.g. f = 0.5 gives byte alpha 127.
		foreach(ParticleSystem curPS in pss){
			
			LeanTween.value (curPS.gameObject, 1, 0, 2f).setEase (LeanTweenType.easeInOutCubic).setOnUpdate ((float f) => {
				var ps = new ParticleSystem.Particle[curPS.particleCount];
				curPS.GetParticles (ps);
				
				for (var i = 0; i < curPS.particleCount; i++) {
					var c = ps[i].color;
					c.a = (byte)(f * 255);
					ps[i].color = c;
				}
				
				curPS.SetParticles (ps, curPS.particleCount);
			}).setOnComplete(()=>{
				// onComplete is one captured variable shared by every lambda here, so clearing it
				// after the first call makes later tween completions skip it.
				clones.forEach( c => c.Destroy ());
				if (onComplete != null) {
					onComplete ();
					onComplete = null;
				}
			});
		}
		
		// From the map, the panel fades out after a half-second wait, and a further one-second
		// tween then runs onComplete.
		if (isFromMapScreen) {
			PromisedLeanTween.waitForSeconds (0.5f).Then (() => fadeOutLevelInfo ()).Then (() => {
				if (onComplete != null) {
					LeanTween.value (gameObject, 0, 1, 1f).setOnComplete (() => {
						onComplete ();
						onComplete = null;
					});
				}
			});
		} else {
			if (onComplete != null) {
				LeanTween.value (gameObject, 0, 1, 1f).setOnComplete (() => {
					onComplete ();
					onComplete = null;
				});
			}
		}
			
		
	}
	
	/// <summary>
	/// Marsaglia polar method: draws points in the square until one lies strictly inside the unit
	/// circle, then scales v1 to give a standard normal sample; the second value the method yields
	/// is discarded.
	/// </summary>
	public static float NextGaussian()
	{
	    float v1, v2, s;
	    do {
	        v1 = 2.0f * UnityEngine.Random.value - 1.0f;
	        v2 = 2.0f * UnityEngine.Random.value - 1.0f;
	        s = v1 * v1 + v2 * v2;
	    } while (s >= 1.0f);
	     
	    float norm = Mathf.Sqrt(-2.0f * Mathf.Log(s) / s);
	    return (v1 * norm);
	}
	
	
	
	[Serializable] 
	public class InkSplashTransform
	{
		public Vector3 position = new Vector3();
		public Vector3 rotation = new Vector3();
	}
	
	IEnumerator createNewSplash(int pieceNo, int index)
	{
		// Background pieces are staggered by 0.055 s each, e.g. piece 15 starts after 0.825 s.
		if (index == 0) {
			yield return new WaitForSeconds(pieceNo * 0.25f * 0.22f);
		}
		// Hue is random between 10 and 190; alpha starts at zero so the fade in createPS reveals
		// the piece.
		var startColor = ColorExt.fromHSV(UnityEngine.Random.value * 180f + 10f, 0.24392156f, 1.084353f).withAlpha(0f);
		
		if (index == 1) {
			// Splat pieces are created when a delay tween of 0.2 s per piece plus 1.1 s ends, e.g.
			// piece 3 after 1.7 s; tmpNo is the copy the lambda captures.
			var tmpNo = pieceNo;
			LeanTween.value(gameObject, 0, 1, 0.2f * pieceNo + 1.1f).setOnComplete(() => createPS(tmpNo, psSplat.gameObject, ColorExt.fromHSV(UnityEngine.Random.value * 180f + 10f, 0.6f, 0.4f).withAlpha(0f), PIECES_Splats1));
		} else {
			createPS(pieceNo, ps.gameObject, startColor, PIECES_BG);
		}

	}
	
	void createPS(int pieceNo, GameObject template, Color startColor, int amountPiecesTotal)
	{
		GameObject newObj = (GameObject)Instantiate(template);
		// Passing false keeps the template's local transform relative to this object rather than
		// its world placement.
		newObj.transform.SetParent(gameObject.transform, false);
		var randVector = new Vector3();
		
		if (amountPiecesTotal == PIECES_BG) {
			// Background pieces lie on a spiral of three turns over the 16 pieces with radius
			// clamp(pieceNo, 5, 16) / 16 * 15; e.g. piece 8 has angle 3π and radius 7.5, giving
			// (0, -7.5), and pieces 0 to 5 share radius 4.6875.
			randVector.x = Mathf.Sin((float)pieceNo / (float)amountPiecesTotal * Mathf.PI * 6f) * (Mathf.Clamp(pieceNo, 5, PIECES_BG) / 16f) * 15f;
			randVector.y = Mathf.Cos((float)pieceNo / (float)amountPiecesTotal * Mathf.PI * 6f) * (Mathf.Clamp(pieceNo, 5, PIECES_BG) / 16f) * 15f;
		} else {
			// Splat pieces are placed at random within a circle of radius 10.
			var newPos = UnityEngine.Random.insideUnitCircle;
			randVector.x = newPos.x * 10;
			randVector.y = newPos.y * 10;
		}
		

		newObj.transform.localPosition = randVector;
		randVector = newObj.transform.position;
		// World z is offset from the camera by (total - pieceNo) * 1.5 + 5, e.g. background piece
		// 0 gets camera z + 29 and piece 15 camera z + 6.5.
		randVector.z = camera.transform.position.z + (new Vector3(0, 0, amountPiecesTotal-pieceNo)).z * 1.5f + 5f;
		newObj.transform.position = randVector;
		
		newObj.SetActive (true);
		clones.Add (newObj);
		
		var r = newObj.GetComponent<ParticleSystemRenderer> ();
		// Later pieces draw above earlier ones.
		r.sortingOrder = 1000 + pieceNo;
		
		// Clones of a template named splats get half the colour value, sort above every background
		// piece (1046 + pieceNo) and take a random rotation of 0 to 180 degrees.
		if (template.name == "splats") {
			float hue, sat, val;
			startColor.asHSV(out hue, out sat, out val);
			val *= 0.5f;
			startColor = ColorExt.fromHSV(hue, sat, val).withAlpha(0f);
			
			r.sortingOrder = 1016 + pieceNo + 30;
			
			newObj.transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.value * 180);
		}
		
		var newPS = newObj.GetComponent<ParticleSystem> ();
		newPS.startColor = startColor;

		// Show the ink by fading in from transparent
		var lifeTimeToUse = 2.8f;
		var fToStart = 0f;
		// Splats fade from 0.09 to 1 in 0.14 s; background pieces fade from 0 over 2.8 s.
		if (template.name == "splats") {
			lifeTimeToUse = 0.14f;
			fToStart = 0.09f;
		}
		LeanTween.value (newObj, fToStart, 1f, lifeTimeToUse).setEase (LeanTweenType.easeInSine).setOnUpdate ((float f) => {
			var ps = new ParticleSystem.Particle[newPS.particleCount];
			newPS.GetParticles (ps);
			
			for (var i = 0; i < newPS.particleCount; i++) {
				var c = ps[i].color;
				c.a = (byte)(f * 255);
				ps[i].color = c;
			}
			
			newPS.SetParticles (ps, newPS.particleCount);
		});	
	}

	
}

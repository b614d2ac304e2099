/*
 * Plays scripted demonstration animations of board powers on a grid of tile children, moving real
 * tile transforms, gems, locks and a board selector with LeanTween. Start caches each tile's
 * original transform. run then dispatches on powerType to one routine, and each routine chains
 * LeanTween value tweens as timers so its steps fire in order through nested completion callbacks.
 * The slide and rotate routines raise an area of tiles and move it, record in currentIndexChanges
 * where each tile index ends up, and then lowerTiles snaps the tiles back and swaps gems and lock
 * states to match. The static isAnyRunning flag blocks a second run on any instance until a
 * routine clears it, and hardReset cancels tweens and restores the cached transforms and effect
 * objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIFakePowerUsage : MonoBehaviour
{

	/// <summary>
	/// Time.time is divided by this before the sine is taken, so one full bounce cycle lasts 2π
	/// times this value, about 0.9 seconds.
	/// </summary>
	private const float BOUNCE_PERIOD = 0.1433121f;	// The size of the oscillation, in seconds.
	/// <summary>
	/// Multiplied by Time.deltaTime to form the Lerp factor in Update. At 60 frames per second that
	/// is 2, which Mathf.Lerp clamps to 1, so the tile lands straight on its target height.
	/// </summary>
	private const float RATE_OF_CHANGE = 120f;
	/// <summary>
	/// Update subtracts this from the scaled sine, so tiles move between 0.4 units below their base
	/// height and exactly at it.
	/// </summary>
	private const float BOUNCE_MAGNITUDE = 0.2f; // The height of each bounce, world units.

	/// <summary>
	/// Selects which routine run plays and which extra objects hardReset restores.
	/// </summary>
	public PowerType powerType;
	public GameObject tiles;
	public UIBoardSelector boardSelector;
	[HideInInspector]
	public bool isGhostVersion;
	/// <summary>
	/// Shared by every instance: while it is true, run on any instance returns at once. Each
	/// routine clears it at its end, and so does hardReset.
	/// </summary>
	public static bool isAnyRunning = false;
	/// <summary>
	/// Set by Start, hardReset and the end of each routine; run clears it.
	/// </summary>
	public bool isFinished{get;private set;}
	/// <summary>
	/// Set whenever run starts a routine; this class never clears it.
	/// </summary>
	public bool alreadyRun{get;set;}

	/// <summary>
	/// Wait after the hammer and slide routines before the running flags are cleared, which keeps
	/// further runs blocked for that long.
	/// </summary>
	private float cooldownBeforeRestart = 3.2f;
	/// <summary>
	/// Gates the bounce loop in Update; only runFrenzy sets it, for its seven seconds.
	/// </summary>
	private bool frenzyBounce;
	/// <summary>
	/// World positions, local positions and rotations of each tile child, captured in Start and
	/// indexed by child order. moveTiles reads the local ones; lowerTiles and hardReset restore
	/// from the others.
	/// </summary>
	private Vector3[] tilePositions;
	private Vector3[] tileLocalPositions;
	private Quaternion[] tileRotations;
	/// <summary>
	/// Caller callback stored by run and invoked by whichever routine is playing; it may be null.
	/// </summary>
	private Action onComplete;
	private Action<int,int> destroyGem;

	/// <summary>
	/// Maps a tile child index before the move to the index it occupies afterwards. The slide
	/// routines and rotateTiles fill it and lowerTiles reads it, so it must be filled before the
	/// lowering starts.
	/// </summary>
	private Dictionary<int, int> currentIndexChanges; // used for rotation
	private Area currentTargetArea; // used for rotation, in area coordinates
	/// <summary>
	/// Side length of the rotated square, 2 to 4, stored by runRotate for the later steps.
	/// </summary>
	private int currentRotateSize;
	/// <summary>
	/// Per-tile random phase added in Update so the tiles do not bounce in step; filled by
	/// runFrenzy.
	/// </summary>
	private float[] m_TimeOffsets;
	/// <summary>
	/// World positions at the start of Frenzy. Update bounces the tiles around them, and the end of
	/// runFrenzy puts the tiles back on them.
	/// </summary>
	private Vector3[] m_BasePositions;

	/// <summary>
	/// Captures each tile child's transform before any power moves it. hardReset, moveTiles and
	/// lowerTiles index these arrays by child order, so they need Start to have run and the child
	/// count to stay the same.
	/// </summary>
	void Start()
	{
		tilePositions = new Vector3[tiles.transform.childCount];
		tileLocalPositions = new Vector3[tiles.transform.childCount];
		tileRotations = new Quaternion[tiles.transform.childCount];
		for (int i = 0; i != tilePositions.Length; ++i)
		{
			tilePositions[i] = tiles.transform.GetChild(i).position;
			tileLocalPositions[i] = tiles.transform.GetChild(i).localPosition;
			tileRotations[i] = tiles.transform.GetChild(i).rotation;
		}
		isFinished = true;
	}

	/// <summary>
	/// Stops whatever routine is playing and returns the scene to rest. It cancels tweens on the
	/// tiles, this object and the effect rigs, puts tiles back on their cached world transforms,
	/// and resets the slide animators, the gear rig, the hammer and the dust particles. Gem and
	/// lock swaps already done by lowerTiles are left in place.
	/// </summary>
	public void hardReset()
	{
		for(int i =0;i<tilePositions.Length;i++)
		{
			// Cancelling before writing the position stops a running tween from overwriting the
			// restored value on its next update.
			LeanTween.cancel(tiles.transform.GetChild(i).gameObject);
			tiles.transform.GetChild(i).position = tilePositions[i];
			tiles.transform.GetChild(i).rotation = tileRotations[i];	
		}
		LeanTween.cancel(gameObject);
		// Setting done is the same step the slide routines take on these animators when they
		// finish.
		GameObject currentObject = gameObject.FindChildByName("horizontal anim");
		if(currentObject!=null)
		{
			LeanTween.cancel(currentObject);
			Animator anim = currentObject.GetComponent<Animator>();
			anim.SetBool("done",true);
			
		}
		currentObject = gameObject.FindChildByName("updown anim");
		if(currentObject!=null)
		{
			LeanTween.cancel(currentObject);
			Animator anim = currentObject.GetComponent<Animator>();
			anim.SetBool("done",true);
			
		}
		// The inner gear belongs only to the rotate rig. The bars get their animators back and the
		// resting scale that rotateStep7 also tweens them to, and the gear returns to its local
		// origin.
		currentObject = gameObject.FindChildByName("InnerGearMesh");
		if(currentObject!=null)
		{
			GameObject col1 = gameObject.FindChildByName("pCube13");
			GameObject col2 = gameObject.FindChildByName("pCube14");
			col1.GetComponent<Animator>().enabled = true;
			col2.GetComponent<Animator>().enabled = true;
			LeanTween.cancel(col1);
			LeanTween.cancel(col2);
			col1.transform.localScale = new Vector3(0.2607544f,0.2607544f,0.2607544f);
			col2.transform.localScale = new Vector3(0.2607544f,0.2607544f,0.2607544f);
			LeanTween.cancel(currentObject);
			currentObject.transform.localPosition = Vector3.zero;
			currentObject.transform.localRotation = Quaternion.Euler(0,0,0);
			boardSelector.transform.GetChild(1).transform.localRotation = Quaternion.Euler(0,0,0);
		}
		if(boardSelector!=null)
		{
			boardSelector.deactivate();
		}
		// For the hammer, the glass is shown again, the aura is hidden, both animator flags are
		// cleared and the moving hammer is brought back to its local origin.
		switch(powerType)
		{
			case PowerType.Hammer:
				gameObject.FindChildByName("polySurface492").SetActive(true);
				gameObject.FindChildByName("CFXM3_HammerActiveAura_Store").SetActive(false);
				Animator anim = gameObject.FindChildByName("Hammer").GetComponent<Animator>();
				anim.SetBool("isHammerActive",false);;
				anim.SetBool("isHammerDestroying",false);
				GameObject currObject = gameObject.FindChildByName("HammerMoveable");
				currObject.transform.localPosition = Vector3.zero;
				break;
		}
		// Frenzy's dust emitter is looked up by name across the whole scene, as in runFrenzy; if
		// it is absent nothing is done.
		if(powerType == PowerType.Frenzy)
		{	GameObject container = GameObject.Find("DiamondDust_Store");
			if (container != null)
			{
				container.GetComponent<ParticleSystem>().enableEmission = false;
			}
		}
		// Clearing isAnyRunning here lets any instance run again right away.
		isFinished = true;
		isAnyRunning = false;
		frenzyBounce = false;
	}

	/// <summary>
	/// Starts the routine for powerType unless one is already playing on any instance; in that case
	/// it returns without calling onComplete. For a power type with no routine it completes at once
	/// and calls onComplete synchronously.
	/// </summary>
	public void run(Action onComplete = null, Action<int,int> destroyGem = null)
	{
		if (isAnyRunning)
			return;
		alreadyRun = true;
		isAnyRunning = true;
		isFinished = false;
		this.onComplete = onComplete;
		this.destroyGem = destroyGem;
		switch (powerType)
		{
		case PowerType.Hammer:
			runHammer();
			break;
		case PowerType.SlideColumn:
			runSlideColumn();
			break;
		case PowerType.SlideRow:
			runSlideRow();
			break;
		case PowerType.Rotate2:
			runRotate(2);
			break;
		case PowerType.Rotate3:
			runRotate(3);
			break;
		case PowerType.Rotate4:
			runRotate(4);
			break;
		case PowerType.Frenzy:
			runFrenzy();
			break;
		case PowerType.SlidePuzzle:
			runSwitch();
			break;
		default:
			isFinished = true;
			isAnyRunning = false;
			if (onComplete != null)
				onComplete();
			break;
		}
	}

	/// <summary>
	/// Plays the hammer. It shows the aura and glass-hit effect, hides the glass after 0.1 seconds,
	/// and after 2.5 seconds flies the hammer to a random tile. There it hides the tile's gems,
	/// lifts the hammer, sends it home, and then restores the glass, aura and gems. onComplete and
	/// the flag resets run only after an extra cooldownBeforeRestart.
	/// </summary>
	private void runHammer()
	{
		Animator anim = gameObject.FindChildByName("Hammer").GetComponent<Animator>();
		anim.SetBool("isHammerActive",true);
		gameObject.FindChildByName("CFXM2_HammerGlassHit").SetActive(true);
		GameObject glass = gameObject.FindChildByName("polySurface492");
		// The value tween is used only as a 0.1-second timer tied to the glass object.
		LeanTween.value(glass,0,1,0.1f).setOnComplete((obj)=>
			{
				glass.SetActive(false);;
			}
		);
		LeanTween.cancel(gameObject.FindChildByName("HammerMoveable"));
		gameObject.FindChildByName("HammerMoveable").transform.localPosition = Vector3.zero;
		// The chosen name is captured by the closures below so that the same aura is hidden at the
		// end.
		string hammerActiveAuraEffect = isGhostVersion ? "CFXM3_HammerActiveAura_Store_Ghost" : "CFXM3_HammerActiveAura_Store";
		gameObject.FindChildByName(hammerActiveAuraEffect).SetActive(true);
		// zu hammer gehen
		LeanTween.value(gameObject,0,1,2.5f).setOnComplete(()=>
		{
			// Runs after the 2.5-second wait and switches the animator into its destroying state
			// before the hammer starts moving.
			anim = gameObject.FindChildByName("Hammer").GetComponent<Animator>();
			anim.SetBool("isHammerActive",true);;
			anim.SetBool("isHammerDestroying", true);
			int random = UnityEngine.Random.Range(0,tiles.transform.childCount-1);
			GameObject hammerMovable = gameObject.FindChildByName("HammerMoveable");
			GameObject chosenTile = tiles.transform.GetChild(random).gameObject;
			Vector3 targetPosition = chosenTile.transform.position + new Vector3(0,0,0);
			float distance = (targetPosition - hammerMovable.transform.position).magnitude;
			// Flight time grows with distance at 0.018 seconds per unit, so a tile 50 units away
			// takes 0.9 seconds.
			float time = 0.018f * distance;
		 	LeanTween.move(hammerMovable,targetPosition,time).setOnComplete(()=>
		 		{
		 			LeanTween.value(gameObject.FindChildByName("HammerMoveable"),0,1,0.7f).setOnComplete(()=>
		 				{
		 					// Gems are only deactivated, not removed, and are reactivated once the
		 					// hammer is back, so the board looks unchanged after the demo.
		 					chosenTile.FindChildrenByNameStart("Match Gem").forEach((gemOnTile) => 
			 						{
			 							gemOnTile.SetActive(false);
			 						});
			 					// Lifts the hammer two units above the tile before sending it
			 					// home.
			 					LeanTween.move(hammerMovable,targetPosition + new Vector3(0,2,0),0.5f).setOnComplete(()=>
			 						{
			 							gameObject.FindChildByName("CFXM2_HammerGlassHit").SetActive(false);
			 							anim = gameObject.FindChildByName("Hammer").GetComponent<Animator>();
										anim.SetBool("isHammerActive",false);;
										anim.SetBool("isHammerDestroying", false);

							
			 							hammerMovable = gameObject.FindChildByName("HammerMoveable");
			 							targetPosition = Vector3.zero;
										distance = (targetPosition - hammerMovable.transform.position).magnitude;
										time = 0.0038f * distance;
										LeanTween.cancel(hammerMovable);
										LeanTween.moveLocal(hammerMovable,targetPosition,time).setOnComplete(()=>
										{
											gameObject.FindChildByName("polySurface492").SetActive(true);
											gameObject.FindChildByName(hammerActiveAuraEffect).SetActive(false);
											chosenTile.FindChildrenByNameStart("Match Gem").forEach((gemOnTile) => 
			 									{
			 										gemOnTile.SetActive(true);
			 									});
											// Only after this cooldown are onComplete called and
											// the flags cleared.
											LeanTween.value(gameObject,0,1,cooldownBeforeRestart).setOnComplete(()=>
										{
											if (onComplete != null)
												onComplete();
											isFinished = true;
											isAnyRunning = false;
										});
										});
			 							
			 						});
		 				});
		 		} );

		});
	}

	/// <summary>
	/// Plays the column slide. It engages the animators, sweeps the board selector across
	/// positions, raises one strip of tiles and scrolls it by half the wrap span. It then lowers
	/// the strip and moves the gems four places to match. onComplete is called before the cooldown,
	/// while the flags are cleared and tile rotations restarted only after it.
	/// </summary>
	private void runSlideColumn()
	{
		GameObject col = gameObject.FindChildByName("horizontal anim");
		Animator anim = col.GetComponent<Animator>();
		anim.SetBool("done",false);
		anim.Play("SlideCol_engaged_top_store");
		anim.Play("SlideCol_engaged_bot_store");
		boardSelector.setDimensions(4,0,1,8);;
		boardSelector.activate();
		Vector3 pos = boardSelector.transform.position;
		// The selector is put at the height of the first tile so it sits on the board before the
		// tiles rise.
		pos.y = tiles.transform.GetChild(0).position.y;
		boardSelector.transform.position = pos;
		// Timed waits use LeanTween value tweens from 0 to 1 whose only job is their completion
		// callback.
		LeanTween.value(col,0,1,1.2f).setOnComplete(()=>
		{
		anim.Play("SlideCol_findtiles_store");
		int currentNo = 4;
		// Over 1.45 seconds the normalized value steps the selector from 4 through 3, 2 and 1 to
		// 0, then back to 1 and 2. It ends on 2, the first number given to the Area that is raised
		// next.
		LeanTween.value(col,0,1,1.45f).setOnUpdate((f)=>
			{
				if(f>0 && f<= 0.08f)
					currentNo = 3;
				if(f> 0.08f && f<= 0.15f)
					currentNo = 2;
				if(f> 0.15f && f<= 0.22f)
					currentNo = 1;
				if(f> 0.22f && f<= 0.45f)
					currentNo = 0;
				if(f> 0.45f && f<= 0.53f)
					currentNo = 1;
				if(f> 0.53f)
					currentNo = 2;
				boardSelector.setNewPos(currentNo,0);;
				boardSelector.activate();
			}).setOnComplete(()=>
			{
					// Raises the strip the selector ended on; the same area is scrolled, mapped
					// and lowered below.
					raiseTiles(new Area(2,0,2,7));
					LeanTween.value(gameObject,0,1,1.1f).setOnComplete(()=>
						{
							// Scrolls the raised tiles linearly from 0 to 706 local units in four
							// seconds. 706 is half of the 1412 span moveTiles wraps on, matching
							// the shift of four places in the index mapping below.
							LeanTween.value(gameObject,0,706,4f).setEase(LeanTweenType.linear).setOnUpdate((f)=>
							{
								moveTiles(new Area(2,0,2,7),new Vector3(0,0,f));
							}).setOnComplete(()=>
							{
									LeanTween.value(gameObject,0,1,1.4f).setOnComplete(()=>
									{
										currentIndexChanges = new Dictionary<int,int>();
										Area area = new Area(2,0,2,7);
										for (int x = area.startY; x <= area.endY; x++)
                    					{
                        					for (int y = area.startX; y <= area.endX; y++)
                        					{
            									// Each tile moves four places along its block of
            									// eight, wrapping: offset 5 goes to (5+4)%8 = 1, and
            									// offset 2 goes to 6.
            									currentIndexChanges[x+y*8] = ((x+4)%8)+y*8;
                        					}
                						}
                						boardSelector.deactivate();
										// lowerTiles snaps each tile back to its cached transform
										// and swaps gems to follow this mapping, so the mapping
										// must be complete here.
										lowerTiles(new Area(2,0,2,7),currentIndexChanges);
										LeanTween.value(gameObject,0,1,1.4f).setOnComplete(()=>
										{
											anim.SetBool("done",true);
											if (onComplete != null)
												onComplete();
											// The flags stay set for cooldownBeforeRestart after
											// onComplete, so no new run starts during that time.
											LeanTween.value(gameObject,0,1,cooldownBeforeRestart).setOnComplete(()=>
											{
												isFinished = true;
												isAnyRunning = false;
												boardSelector.transform.GetChild(1).transform.localRotation = Quaternion.Euler(0,0,0);
												tiles.GetComponent<UIFakeTile>().StartRotations();
											});
										});
									});
								
							});
						});
			});
		});
	}

	/// <summary>
	/// Follows the same sequence as runSlideColumn on the other axis. The selector sweeps the other
	/// way, one strip is raised, scrolled along local x and lowered, and each tile index moves four
	/// blocks of eight further on.
	/// </summary>
	private void runSlideRow()
	{
		GameObject col = gameObject.FindChildByName("updown anim");
		Animator anim = col.GetComponent<Animator>();
		anim.SetBool("done",false);
		anim.Play("SlideRow_engaged_R_store");
		anim.Play("SlideRow_engaged_L_store");
		boardSelector.setDimensions(0,3,8,1);;
		// Unlike the column slide, the selector is only activated and aligned after the 1.2-second
		// engage wait.
		LeanTween.value(col,0,1,1.2f).setOnComplete(()=>
			{
		boardSelector.activate();
		Vector3 pos = boardSelector.transform.position;
		pos.y = tiles.transform.GetChild(0).position.y;
		boardSelector.transform.position = pos;
		anim.Play("SlideRow_findtiles_store");
		int currentNo = 3;
		// Over 1.583 seconds the selector steps from 3 up to 7 and back down, ending on 5, the
		// second number of the Area raised next. Below 0.01 it keeps its start value of 3.
		LeanTween.value(col,0,1,1.583f).setOnUpdate((f)=>
			{
				if(f > 0.01f && f<= 0.05f)
					currentNo = 4;
				if(f> 0.05f && f<= 0.1f)
					currentNo = 5;
				if(f> 0.1f && f<= 0.15f)
					currentNo = 6;
				if(f> 0.15f && f<= 0.29f)
					currentNo = 7;
				if(f> 0.29f && f<= 0.37f)
					currentNo = 6;
				if(f> 0.37f)
					currentNo = 5;
				boardSelector.setNewPos(0,currentNo);;
				boardSelector.activate();
			}).setOnComplete(()=>
			{
				raiseTiles(new Area(0,5,7,5)); // row 6
				LeanTween.value(gameObject,0,1,1.1f).setOnComplete(()=>
						{
							// 711 is half of the 1422 span that moveTiles wraps x on.
							LeanTween.value(gameObject,0,711,4f).setEase(LeanTweenType.linear).setOnUpdate((f)=>
							{
								moveTiles(new Area(0,5,7,5),new Vector3(f,0,0));
							}).setOnComplete(()=>
							{
								LeanTween.value(gameObject,0,1,1.4f).setOnComplete(()=>
									{
										currentIndexChanges = new Dictionary<int,int>();
										Area area = new Area(0,5,7,5);
										for (int x = area.startY; x <= area.endY; x++)
                    					{
                        					for (int y = area.startX; y <= area.endX; y++)
                        					{
            									// Adding four blocks of eight modulo 64 wraps around
            									// the board: index 45 becomes (5+9*8)%64 = 13.
            									currentIndexChanges[x+y*8] = (x+(y+4)*8)%64;
                        					}
                						}
                						boardSelector.deactivate();
										lowerTiles(new Area(0,5,7,5),currentIndexChanges);
										LeanTween.value(gameObject,0,1,1.4f).setOnComplete(()=>
										{
											anim.SetBool("done",true);
											if (onComplete != null)
												onComplete();
											LeanTween.value(gameObject,0,1,cooldownBeforeRestart).setOnComplete(()=>
											{
												isFinished = true;
												isAnyRunning = false;
												boardSelector.transform.GetChild(1).transform.localRotation = Quaternion.Euler(0,0,0);
												tiles.GetComponent<UIFakeTile>().StartRotations();
											});
										});
									});
							});
						});
				});
		});
		
	}

	


	/// <summary>
	/// Places each tile in the area at its cached local position, pushed -200 on local z, plus an
	/// offset taken from additional, and wraps it so that tiles scrolled off one side come back on
	/// the other. It rebuilds from the cached positions on every call, so it takes the total offset
	/// rather than a step. The z of additional is applied to local y.
	/// </summary>
	public void moveTiles(Area area, Vector3 additional)
	{
		// The offset is first reduced by the wrap spans, 1422 for x and 1412 for the value that
		// drives y.
		additional.x = additional.x%1422;
		additional.z = additional.z%1412;
		for (int x = area.startX; x <= area.endX; x++)
		for (int y = area.startY; y <= area.endY; y++)
		{
			// Child index is the area's Y coordinate plus eight times its X coordinate. The other
			// area loops use the same layout with their loop variables named the other way round.
			tiles.transform.GetChild(y+x*8).localPosition = tileLocalPositions[y+x*8] + new Vector3(0,0,-200);
			tiles.transform.GetChild(y+x*8).localPosition += new Vector3(additional.x,additional.z,0);
			Vector3 pos = tiles.transform.GetChild(y+x*8).localPosition;
			// Wrap window: local y is kept between -712 and 700 in steps of 1412, and local x
			// between -712 and 710 in steps of 1422. For example, a y of -800 becomes 612.
			while(pos.y < -712)
				pos.y += 1412;
			while(pos.y > 700)
				pos.y -= 1412;
			while(pos.x < -712)
				pos.x += 1422;
			while(pos.x > 710)
				pos.x -= 1422;
			tiles.transform.GetChild(y+x*8).localPosition = pos;
		}
	}

	/// <summary>
	/// Sets up the rotate power and starts the eight-step chain, in which each step hands over to
	/// the next through a tween completion. It stores the target square and its side length, sizes
	/// the selector to match and hides it. Sizes 2 and 3 use start 6; size 4 uses 3.
	/// </summary>
	private void runRotate(int rotateSize)
	{
		int startX = 6;
		int startY = 6;
		if (rotateSize == 4) 
		{
			startX = 3;
			startY = 3;
		}
		// Area's board size is static and shared, so it is set here before quadraticByPosition
		// uses it.
		Area.boardWidth = 8;
		Area.boardHeight = 8;
		currentTargetArea = Area.quadraticByPosition(startX + 1, startY + 1, rotateSize);
		currentRotateSize = rotateSize;
		boardSelector.setDimensions(0, 0, currentRotateSize, currentRotateSize); 
		boardSelector.deactivate();
		rotateStep1_MoveInnerGearUp();
	}

    /// <summary>
    /// Step 1: widens the gear and lifts it 400 local units over one second.
    /// </summary>
    private void rotateStep1_MoveInnerGearUp()
    {
        GameObject innerGear = gameObject.FindChildByName("InnerGearMesh");

        LeanTween.scale(innerGear, new Vector3(1.5f, 1, 1.5f), 0.4f);
        LeanTween.moveLocal(innerGear, innerGear.transform.localPosition + new Vector3(0, 400, 0), 1f).setEase(LeanTweenType.linear).setOnComplete(rotateStep2_MoveInnerGearToTarget);
    }

    /// <summary>
    /// Step 2: flies the gear to the centre of the target area over three seconds while the
    /// selector tracks the tile under it.
    /// </summary>
    private void rotateStep2_MoveInnerGearToTarget()
    {
        GameObject innerGear = gameObject.FindChildByName("InnerGearMesh");

        Vector3 targetCenter = getCenterOfObjects(currentTargetArea);

        LeanTween.move(innerGear, targetCenter + new Vector3(0, 0, 0), 3f).setEase(LeanTweenType.linear).setOnUpdate((Vector3 f) =>
           {
               RaycastHit hit;
               // Casts down the gear's negative up axis from a point slightly offset from its
               // current position. Only hits on objects whose names contain Tile move the
               // selector.
               if (Physics.Raycast(new Ray(f + new Vector3(0.1f, -0.1f), innerGear.transform.up * -1), out hit) && hit.collider.gameObject.name.Contains("Tile"))
               {
                   // Tile names are parsed as coordinates, so Tile (3,5) gives x 3 and y 5.
                   // Int32.Parse throws if either part is not an integer.
                   string[] XandY = hit.collider.gameObject.name.Replace("Tile (", string.Empty).Replace(")", string.Empty).Split(',');
                   int x = Int32.Parse(XandY[0]);
                   int y = Int32.Parse(XandY[1]);
                   Vector3 pos = boardSelector.transform.position;
                   pos.y = hit.collider.gameObject.transform.position.y;
                   boardSelector.transform.position = pos;
                   // The parsed values are passed to quadraticByPosition swapped, y first.
                   Area target = Area.quadraticByPosition(y, x, currentRotateSize);
                   boardSelector.setNewPos(target.startX, target.startY);
                   boardSelector.activate();
               }
           }).setOnComplete(rotateStep3_ExtendBars);

    }

    /// <summary>
    /// Step 3: takes the bars off their animators so tweens can drive them, zeroes their rotation
    /// in 0.05 seconds, then stretches both over 0.415 seconds, each longer along a different axis.
    /// </summary>
    private void rotateStep3_ExtendBars()
    {
        GameObject bar1 = gameObject.FindChildByName("pCube13");
        GameObject bar2 = gameObject.FindChildByName("pCube14");

        bar1.GetComponent<Animator>().enabled = false;
        bar2.GetComponent<Animator>().enabled = false;

        LeanTween.rotateLocal(bar1, new Vector3(0, 0, 0), 0.05f);
        LeanTween.rotateLocal(bar2, new Vector3(0, 0, 0), 0.05f).setOnComplete(()=>
            {
                LeanTween.scale(bar1, new Vector3(0.5215088f, 0.2607544f, 0.651886f), 0.415f).setEase(LeanTweenType.linear);
                LeanTween.scale(bar2, new Vector3(0.651886f, 0.2607544f, 0.5215088f), 0.415f).setEase(LeanTweenType.linear).setOnComplete(rotateStep4_RaiseTiles);
            });
    }

    /// <summary>
    /// Step 4: puts the selector on the target square, raises its tiles, lifts the gear another 850
    /// units, and waits 1.2 seconds before rotating.
    /// </summary>
    private void rotateStep4_RaiseTiles()
    {
        GameObject innerGear = gameObject.FindChildByName("InnerGearMesh");

        boardSelector.setNewPos(currentTargetArea.startX, currentTargetArea.startY);
        raiseTiles(currentTargetArea);

        LeanTween.moveLocal(innerGear, innerGear.transform.localPosition + new Vector3(0, 850, 0), 1f).setEase(LeanTweenType.easeInOutQuart);

        LeanTween.value(gameObject, 0, 1, 1.2f).setOnComplete(rotateStep5_RotateTiles);
    }

    /// <summary>
    /// Step 5: turns the tiles 180 degrees over one second, and the 1.7-second wait lets that
    /// finish before lowering. rotateTiles also fills currentIndexChanges for step 6.
    /// </summary>
    private void rotateStep5_RotateTiles()
    {
        GameObject innerGear = gameObject.FindChildByName("InnerGearMesh");
        rotateTiles(currentTargetArea, 180f);


        LeanTween.value(gameObject, 0, 1, 1.7f).setOnComplete(rotateStep6_LowerTiles);
    }

    /// <summary>
    /// Step 6: undoes the selector frame's turn, drops the gear by the same 850 units, and lowers
    /// the tiles, which swaps gems and locks according to the rotation mapping.
    /// </summary>
    private void rotateStep6_LowerTiles()
    {
        GameObject innerGear = gameObject.FindChildByName("InnerGearMesh");
        boardSelector.transform.GetChild(1).transform.localRotation = Quaternion.Euler(0, 0, 0);
        LeanTween.moveLocal(innerGear, innerGear.transform.localPosition + new Vector3(0, -850, 0), 1f).setEase(LeanTweenType.easeInOutQuart).setOnComplete(rotateStep7_scaleBarsDown);
        // currentIndexChanges was filled by rotateTiles in step 5, so this step must come after
        // it.
        lowerTiles(currentTargetArea, currentIndexChanges);
        boardSelector.deactivate();
    }

    /// <summary>
    /// Step 7: shrinks the bars back to the resting scale hardReset also uses, and gives them their
    /// animators back before the last step.
    /// </summary>
    private void rotateStep7_scaleBarsDown()
    {
        GameObject bar1 = gameObject.FindChildByName("pCube13");
        GameObject bar2 = gameObject.FindChildByName("pCube14");

        LeanTween.scale(bar1, new Vector3(0.2607544f, 0.2607544f, 0.2607544f), 0.415f).setEase(LeanTweenType.linear);
        LeanTween.scale(bar2, new Vector3(0.2607544f, 0.2607544f, 0.2607544f), 0.415f).setEase(LeanTweenType.linear).setOnComplete(()=>
            {
                
                bar1.GetComponent<Animator>().enabled = true;
                bar2.GetComponent<Animator>().enabled = true;
                rotateStep8_moveHome();
            });
    }

    /// <summary>
    /// Step 8: returns the gear to scale 1 and sends it up 400 units and then to its local origin.
    /// It completes at once: onComplete and the flag resets happen without waiting for those
    /// tweens.
    /// </summary>
    private void rotateStep8_moveHome()
    {
        GameObject innerGear = gameObject.FindChildByName("InnerGearMesh");
        LeanTween.scale(innerGear, new Vector3(1, 1, 1), 0.4f);
        LeanTween.moveLocal(innerGear, innerGear.transform.localPosition + new Vector3(0, 400, 0), 1f).setOnComplete(
         () =>
         {
             LeanTween.moveLocal(innerGear, new Vector3(0, 0, 0), 1);
         });

	    boardSelector.transform.GetChild(1).transform.localRotation = Quaternion.Euler(0, 0, 0);
	    tiles.GetComponent<UIFakeTile>().StartRotations();
	    if (onComplete != null)
	        onComplete();
	    isFinished = true;
	    isAnyRunning = false;
    }

    /// <summary>
    /// Lifts each tile of the area two world units over one second. Every tile's tween also writes
    /// its height into the selector, so the selector rides up with the tiles.
    /// </summary>
    private void raiseTiles(Area area)
    {
        for (int x = area.startY; x <= area.endY; x++)
        {
            for (int y = area.startX; y <= area.endX; y++)
            {
                GameObject currTargetPosition = tiles.transform.GetChild(x + y * 8).gameObject;

                LeanTween.move(currTargetPosition, currTargetPosition.transform.position + new Vector3(0, 2, 0), 1f).setEase(LeanTweenType.easeInOutQuart).setOnUpdate((v) =>
                   {
                       Vector3 pos = boardSelector.transform.position;
                       pos.y = v.y;
                       boardSelector.transform.position = pos;
                   });
            }
        }
    }

    /// <summary>
    /// Drops the area's tiles two units. In each tile's completion callback it snaps the tile to
    /// its cached transform, then follows indexMappings to swap its gem, lock and blocker states
    /// and board bookkeeping with the tile it maps to. The tiles return to their original places
    /// and only their contents move. A tile with a gem and no entry in indexMappings makes the
    /// lookup throw.
    /// </summary>
    private void lowerTiles(Area area, Dictionary<int, int> indexMappings)
    {
    		// Shared by all completion callbacks of this call, so each pair of tiles is swapped
    		// once even though both ends finish their tweens. Whichever end completes second finds
    		// its flag set and does nothing.
    		bool[] alreadySwapped = new bool[64];
    		for (int i = 0; i < 64; i++)
    		alreadySwapped[i] = false;

            for (int x = area.startY; x <= area.endY; x++)
            {
                for (int y = area.startX; y <= area.endX; y++)
                {
                    GameObject currTargetPosition = tiles.transform.GetChild(x + y * 8).gameObject;
                    // Copies of the loop values for the completion callback, which runs after the
                    // loops have finished. tmpX holds the area X value and tmpY the area Y value.
                    int tmpX = y;
                    int tmpY = x;

                    LeanTween.move(currTargetPosition, currTargetPosition.transform.position - new Vector3(0, 2, 0), 1f).setEase(LeanTweenType.easeInOutQuart).setOnUpdate((v) =>
                       {
                           Vector3 pos = boardSelector.transform.position;
                           pos.y = v.y;
                           boardSelector.transform.position = pos;
                       }).setOnComplete(() =>
                        {
                       		// Snapping to the cached world transform removes the 2-unit drop and
                       		// any rotation or scroll offset the tile picked up.
                       		currTargetPosition.transform.position = tilePositions[tmpY + tmpX*8];
							currTargetPosition.transform.rotation = tileRotations[tmpY + tmpX*8];

                       		GameObject[] gems = currTargetPosition.FindChildrenByNameStart("Match Gem");
                       		if (!alreadySwapped[tmpY + tmpX*8] && gems.Length > 0)
                       		{
                       			int mapNo = indexMappings[tmpY + tmpX*8];
                       			int currentX = mapNo / 8;
                       			int currentY = mapNo % 8;

                       			// Returns without swapping when the target tile was already
                       			// swapped with another tile.
                       			if (alreadySwapped[currentY + currentX*8])
                       				return;

                       			GameObject gem1 = gems[0];
                       			GameObject gem2 = null;
                       			GameObject currentPosition = tiles.transform.GetChild(currentY + currentX*8).gameObject;
                       			GameObject[] alreadyThereGems = currentPosition.FindChildrenByNameStart("Match Gem");

                       			// same for lock positions 
                       			bool lock3btmp = currTargetPosition.FindChildByName("Lock3").activeSelf;
                       			bool lock2btmp = currTargetPosition.FindChildByName("Lock2").activeSelf;
                       			bool lock1btmp = currTargetPosition.FindChildByName("Lock1").activeSelf;
                       			bool blocker1btmp = currTargetPosition.FindChildByName("Blocker").activeSelf;
                       			bool keylocktmp1 = currTargetPosition.FindChildByName("KeyedLock").activeSelf;

                       			// Lock, blocker and keyed-lock visibility is exchanged between the
                       			// two tiles using the saved flags, so each tile needs all five
                       			// named children.
                       			currTargetPosition.FindChildByName("Lock3").SetActive(currentPosition.FindChildByName("Lock3").activeSelf);
                       			currTargetPosition.FindChildByName("Lock2").SetActive(currentPosition.FindChildByName("Lock2").activeSelf);
                       			currTargetPosition.FindChildByName("Lock1").SetActive(currentPosition.FindChildByName("Lock1").activeSelf);
                       			currTargetPosition.FindChildByName("Blocker").SetActive(currentPosition.FindChildByName("Blocker").activeSelf);
                       			currTargetPosition.FindChildByName("KeyedLock").SetActive(currentPosition.FindChildByName("KeyedLock").activeSelf);
                       			currentPosition.FindChildByName("Lock3").SetActive(lock3btmp);
                       			currentPosition.FindChildByName("Lock2").SetActive(lock2btmp);
                       			currentPosition.FindChildByName("Lock1").SetActive(lock1btmp);
                       			currentPosition.FindChildByName("Blocker").SetActive(blocker1btmp);
                       			currentPosition.FindChildByName("KeyedLock").SetActive(keylocktmp1);


                       			// boardSpaces is indexed with X and Y the other way round from the
                       			// tile children, as tmpX + tmpY*8. The two spaces exchange gems,
                       			// and each gem is pointed at its new space.
                       			Gem boardGem1 = StoreBoardAnimation.boardSpaces[tmpX + tmpY*8].gem;
                       			Gem boardGem2 = StoreBoardAnimation.boardSpaces[currentX + currentY*8].gem;

                       			StoreBoardAnimation.boardSpaces[tmpX + tmpY*8].gem = boardGem2;
                       			boardGem2.assignedBoardSpace = StoreBoardAnimation.boardSpaces[tmpX + tmpY*8];
                       			StoreBoardAnimation.boardSpaces[currentX + currentY*8].gem = boardGem1;
                       			boardGem1.assignedBoardSpace = StoreBoardAnimation.boardSpaces[currentX + currentY*8];

                       			// swap tiles assigned board spaces
                       			currTargetPosition.GetComponent<UITile>().assignedBoardSpace = StoreBoardAnimation.boardSpaces[currentX + currentY*8];
                       			currentPosition.GetComponent<UITile>().assignedBoardSpace = StoreBoardAnimation.boardSpaces[tmpX + tmpY*8];

								// now set gem and give it new xy
								currentPosition.GetComponent<UITile>().assignedGem = gem1.GetComponent<UIGem>();
								// Finds the UIGem at the source coordinates among
								// StoreBoardAnimation.objectsToDestroy and gives it the target
								// coordinates and tile.
								UnityEngine.GameObject toChange = StoreBoardAnimation.objectsToDestroy.ToArray().first((o) => { return o.GetComponent<UIGem>() != null && o.GetComponent<UIGem>().row == tmpY && o.GetComponent<UIGem>().column == tmpX; });
								toChange.GetComponent<UIGem>().column = currentX;
								toChange.GetComponent<UIGem>().row = currentY;
								toChange.GetComponent<UIGem>().assignedTile = currentPosition.GetComponent<UITile>();

								// if there was already a gem, switch as well
								if (alreadyThereGems.Length > 0)
								{
									gem2 = alreadyThereGems[0];
									gem2.transform.parent = currTargetPosition.transform;
									gem2.transform.localPosition = Vector3.zero;
									gem2.transform.localRotation = Quaternion.Euler(Vector3.zero);
									currTargetPosition.GetComponent<UITile>().assignedGem = gem2.GetComponent<UIGem>();
									
									// By now the first gem already carries currentX and currentY,
									// so two entries can match this search; the last match is
									// taken.
									toChange = StoreBoardAnimation.objectsToDestroy.ToArray().last((o) => { return o.GetComponent<UIGem>() != null && o.GetComponent<UIGem>().row == currentY && o.GetComponent<UIGem>().column == currentX; });
									toChange.GetComponent<UIGem>().column = tmpX;
									toChange.GetComponent<UIGem>().row = tmpY;
									toChange.GetComponent<UIGem>().assignedTile = currTargetPosition.GetComponent<UITile>();
								}

								// now set gem on other gem's position
								gem1.transform.parent = currentPosition.transform;
								gem1.transform.localPosition = Vector3.zero;
								gem1.transform.localRotation = Quaternion.Euler(Vector3.zero);

								// Both ends are marked so that the partner's own completion skips
								// the pair.
								alreadySwapped[tmpY + tmpX*8] = true;
								alreadySwapped[currentY + currentX*8] = true;
							}
                        });
                }
            }
    }

    /// <summary>
    /// Spins every tile in the area about the area's centre by targetAngle over one second, turning
    /// the gear and selector frame along with them. It records in currentIndexChanges where
    /// PowerRotate.computeTargetAfterRotation puts each tile.
    /// </summary>
    private void rotateTiles(Area area, float targetAngle)
    {
        Vector3 center = getCenterOfObjects(area);
        GameObject innerGear = gameObject.FindChildByName("InnerGearMesh");
        currentIndexChanges = new Dictionary<int, int>();

        for (int x = area.startY; x <= area.endY; x++)
        {
            for (int y = area.startX; y <= area.endX; y++)
            {
                GameObject currentTile = tiles.transform.GetChild(x + y * 8).gameObject;

                Vector2 computeTarget = PowerRotate.computeTargetAfterRotation(x, y, (int)targetAngle, currentTargetArea);
                // The returned vector is packed back into a child index, with y as the offset and
                // x times eight as the block.
                currentIndexChanges[x + y * 8] = (int)(computeTarget.y + computeTarget.x * 8);

                // Each tile's tween tracks its own applied angle, because RotateAround takes an
                // increment while the tween supplies a running total. Values of 30 then 75 give
                // turns of 30 and 45.
                float alreadyDone = 0;

                LeanTween.value(currentTile, 0, targetAngle, 1).setOnUpdate((f) =>
                    {
                        float diff = f;
                        if (alreadyDone != 0)
                        {
                            diff = f - alreadyDone;
                        }

                        // The gear's local Y angle is set to the absolute tween value. Every
                        // tile's tween writes it, all with the same value.
                        innerGear.transform.localRotation = Quaternion.Euler(innerGear.transform.localRotation.eulerAngles.x,
                                                        										f,
                                                        										innerGear.transform.localRotation.eulerAngles.z);

                        currentTile.transform.RotateAround(center, Vector3.up, diff);
                        // Each tile's tween adds its share to the selector frame. Over all
                        // size×size tiles this comes to 90 times the side length in degrees for a
                        // 180 turn: 180 for size 2 and 360 for size 4.
                        boardSelector.transform.GetChild(1).RotateAround(getCenterOfObjects(boardSelector.transform.GetChild(1).gameObject), Vector3.up, diff / (2 * currentRotateSize));
                        alreadyDone += diff;
                    });
            }
        }
    }
    /// <summary>
    /// Mean world position of the area's tiles. For an area with no tiles num stays zero and the
    /// result is NaN.
    /// </summary>
    private Vector3 getCenterOfObjects(Area area)
    {
        Vector3 center = Vector3.zero;
        int num = 0;
        for (int x = area.startY; x <= area.endY; x++)
        {
            for (int y = area.startX; y <= area.endX; y++)
            {
                center = center + tiles.transform.GetChild(x + y * 8).position;
                num++;
            }
        }
        return center / num;
    }

    /// <summary>
    /// Mean world position of the object's direct children, not of the object itself; with no
    /// children the division by zero gives NaN.
    /// </summary>
    private Vector3 getCenterOfObjects(GameObject go)
    {
        Vector3 center = Vector3.zero;
        int num = 0;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            center += go.transform.GetChild(i).position;
            num++;
        }
        return center / num;
    }

    /// <summary>
    /// Starts the bounce. It records each tile's current world position and a random phase, turns
    /// on the dust emitter if the scene has one, and lets Update bounce the tiles for seven
    /// seconds. At the end it calls onComplete, stops the bounce, clears the flags, restarts the
    /// tile rotations and puts every tile back on its recorded position.
    /// </summary>
    private void runFrenzy()
    {
		m_TimeOffsets = new float[tiles.transform.childCount];
		m_BasePositions = new Vector3[tiles.transform.childCount];
		GameObject container = GameObject.Find("DiamondDust_Store");
		if (container != null)
		{
			container.GetComponent<ParticleSystem>().enableEmission = true;
		}
		for (int i = 0; i < m_BasePositions.Length; i++)
		{
			// Offsets between 0 and 20 radians of phase span several full cycles, so neighbouring
			// tiles bounce out of step.
			m_TimeOffsets[i] = UnityEngine.Random.Range(0f, 20f);
			m_BasePositions[i] = tiles.transform.GetChild(i).position;
		}
		frenzyBounce = true;
		// The flags are cleared before the tile loop, but all of this runs in the same callback,
		// so no run can start in between.
		LeanTween.value(gameObject,0,1,7f).setOnComplete(()=>{
			if (onComplete != null)
				onComplete();
			frenzyBounce = false;
			isFinished = true;
			isAnyRunning = false;
			tiles.GetComponent<UIFakeTile>().StartRotations();
			for (int i = 0; i != tiles.transform.childCount; ++i)
            {
                GameObject currentChild = tiles.transform.GetChild(i).gameObject;
                currentChild.transform.position = m_BasePositions[i];
            		if (container != null)
						{	
							container.GetComponent<ParticleSystem>().enableEmission = false;
						}
            }
		});
    }

    /// <summary>
    /// Drives every animator under this object through the isStoreSwitchActive flag: off, on after
    /// 1.2 seconds, off again after 2.5 more. It then completes with no cooldown.
    /// </summary>
    private void runSwitch()
    {
		foreach (Animator anim in GetComponentsInChildren<Animator>())
		{
			anim.SetBool("isStoreSwitchActive",false);
		}
		LeanTween.value(gameObject,0,1,1.2f).setOnComplete(()=>
        {
        	foreach (Animator anim in GetComponentsInChildren<Animator>())
			{
				anim.SetBool("isStoreSwitchActive",true);
			}
        	LeanTween.value(gameObject,0,1,2.5f).setOnComplete(()=>
        	{
        		foreach (Animator anim in GetComponentsInChildren<Animator>())
				{
				anim.SetBool("isStoreSwitchActive",false);
				}
				if (onComplete != null)
					onComplete();
				isFinished = true;
				isAnyRunning = false;	
				tiles.GetComponent<UIFakeTile>().StartRotations();
        	});
        });
    }

	/// <summary>
	/// Does nothing unless frenzyBounce is set. Otherwise it moves each tile's height toward a sine
	/// bounce at or below the base position recorded by runFrenzy.
	/// </summary>
	void Update()
	{
		if (!frenzyBounce)
		{
			return;
		}
		for (int i = 0; i != tiles.transform.childCount; ++i)
		{
			GameObject currentChild = tiles.transform.GetChild(i).gameObject;
			float newValue;
			// Each tile's phase is the elapsed time in units of BOUNCE_PERIOD plus its own offset.
			float phase = (Time.time / BOUNCE_PERIOD) + m_TimeOffsets[i];
			newValue = Mathf.Sin(phase) * BOUNCE_MAGNITUDE;
			newValue = newValue - BOUNCE_MAGNITUDE;
			
			Vector3 currentPos = currentChild.transform.position;
			// Lerp eases toward the target. At 120 frames per second or fewer the factor reaches 1
			// and the tile lands exactly; at higher rates it is below 1 and the tile lags a
			// little.
			currentPos.y =  Mathf.Lerp(currentPos.y, m_BasePositions[i].y + newValue, RATE_OF_CHANGE*Time.deltaTime);
			currentChild.transform.position = currentPos;
		}
	}
}

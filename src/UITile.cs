/*
 * Drives one board tile's visuals and input. It mirrors the tile state stored on its board space
 * and shows or hides the lock, blocker and keyed-lock objects with sound, glow, shake and fall
 * animations. It also bobs itself and its gem during a frenzy. Board events arrive through
 * EventController: registration happens in Start and is dropped in OnDestroy. onTileStateChanged
 * drives the state setter, which runs onLeaveState before writing the model and onEnterState
 * after. During a slide-puzzle power, a drag or a two-tap gesture pushes a blocker tile one cell
 * and is reported as a NextPowerPhaseEvent. Raise, lower, move and moveToHome all place the tile
 * and gem relative to homePosition.
 */
using System;
using UnityEngine;

public class UITile : MonoBehaviour,ITouchable, Listener, AwaitingNextPowerPhaseEventListener, KeyUsedEventListener, PowerActivatedEventListener, PowerCancelledEventListener, PowerFinishedEventListener, TileStateChangedEventListener
{
	/// <summary>
	/// Elapsed seconds are divided by this to form the sine angle in doBouncing, so a smaller value
	/// bobs faster.
	/// </summary>
	private const float BOUNCE_PERIOD = 0.1433121f;
	private const float RATE_OF_CHANGE = 120f;
	
	private const float BOUNCE_MAGNITUDE = 30f;
	/// <summary>
	/// Phase offset added to the tile's angle so the gem's bob runs out of step with the tile's.
	/// </summary>
	private const float GEM_LAG = .7f;
	
	[HideInInspector] public UIGem assignedGem;
	[HideInInspector] public BoardSpace assignedBoardSpace;
	[HideInInspector] public int row;
	[HideInInspector] public int column;
	
	/// <summary>
	/// Last state this component applied. The getter reads the board space's tile instead, so the
	/// setter's change check compares against this field, not the model.
	/// </summary>
	private TileState _internalState;
	public TileState state
	{
		get
		{
			return assignedBoardSpace.tile.state;
		}
		set
		{
			// Order matters: onLeaveState runs while the model still holds the old state; the
			// model is then updated; onEnterState then receives the previously applied value as
			// oldState.
			if (_internalState != value)
			{
				onLeaveState(state);
				assignedBoardSpace.tile.state = value;
				onEnterState(state, _internalState);
				_internalState = value;
			}
		}
	}
	
	public GameObject m_Lock1; // The six lock.
	public GameObject m_Lock2; // The five lock.
	public GameObject m_Lock3; // The four lock.
	public GameObject m_Blocker;
	public UIKeyedLock m_KeyedLock;
	
	/// <summary>
	/// True except for the single assignment inside onTileStateChanged. While true, state handlers
	/// play the fall-in intro instead of break animations.
	/// </summary>
	private bool m_DoNotAnimate = true;
	
	/// <summary>
	/// Seconds left of the interaction block; a negative value means inactive. Update counts it
	/// down and clears m_NonBlockingNoInteraction when it runs out.
	/// </summary>
	private float m_NoInteractionTime = -1f;
	public  float m_DistanceToMove = 120f;
	public  float m_MaxRatioErrorToSwap = .8f;
	private bool m_NonBlockingNoInteraction = false;
	
	private float m_TimeOffset = 0f;
	private float m_TimeAlive = 0f;
	private bool shallBeClicked = false;
	private bool shallBeSwapped = false;
	private bool isRaised = false;
	private bool frenzyBounce = false;
	
	private float raiseAmount = 250f;
	private float lowerRaiseAnimationTime = .3f;
	
	public GameObject blockerBreakEffect;
	
	#region Kick-back position and fall
	private float fallTime;
	private GameObject fallObj;
	private Vector3 fallDestination;
	#endregion

	#region TwoTapSwipTile
	/// <summary>
	/// Static, so it is shared by every tile: the blocker tile last touched in swap mode.
	/// tryTwoTapSwapTile consumes it, and power finish or cancel clears it.
	/// </summary>
	static UITile s_twoTapSwapTile = null;
	private bool m_canTwoTapSwapTile = false;
	#endregion

	#region Input variables
	
	private Vector2 startTouchPos;
	private Direction lastDirection;
	private bool approvedMove;	
	#endregion
	
	private bool isRotationArea;
	private Vector3 homePosition;
	
	public bool locked = false;
	
	#region Initialization

	private void Start ()
	{
		EventController.register<TileStateChangedEvent>(this);
		EventController.register<AwaitingNextPowerPhaseEvent>(this);
		EventController.register<PowerActivatedEvent>(this);
		EventController.register<PowerFinishedEvent>(this);		
		EventController.register<PowerCancelledEvent>(this);
		EventController.register<KeyUsedEvent>(this);
	}
	
	private void OnDestroy ()
	{
		EventController.unregisterAll(this);
	}
	
	private void Awake ()
	{
		// A random offset per tile, so tiles bob out of phase with each other.
		m_TimeOffset = UnityEngine.Random.Range (0f, 20f);
	}
	
	#endregion
	
	#region bounce animation
	
	private void Update ()
	{
		m_TimeAlive += Time.deltaTime;
		doBouncing();

		if (m_NoInteractionTime >= 0f)
		{
			m_NoInteractionTime -= Time.deltaTime;
			if (m_NoInteractionTime < 0f)
			{
				m_NonBlockingNoInteraction = false;
				m_NoInteractionTime = -1f;
			}
		}
	}
	
	private void doBouncing ()
	{
		// Raised tiles skip bobbing, so the z lerp cannot pull them back out of the raise offset.
		if (isRaised)
		{
			return;
		}
		
		bool shouldBounce = frenzyBounce;
		float targetZPosTile, targetZPosGem;
		
		if (shouldBounce)
		{
			// calcuate the actual offset
			float theta = m_TimeAlive / BOUNCE_PERIOD + m_TimeOffset;
			
			// With magnitude 30, the tile's z swings between -60 and 0 and the gem's between -60
			// and 60. The Min keeps the gem's z at or below the tile's: at sin = 1 the tile is at
			// 0, the gem's raw value is 60, and the result is 0.
			targetZPosTile = Mathf.Sin (theta) * BOUNCE_MAGNITUDE - BOUNCE_MAGNITUDE;
			targetZPosGem  = Mathf.Sin (theta + GEM_LAG) * BOUNCE_MAGNITUDE * 2;			
			
			//gem + tile combined
			targetZPosGem = Mathf.Min(targetZPosTile, targetZPosGem);			
		}
		else
		{
			targetZPosTile = 0f;
			targetZPosGem = 0f;
		}
		
		// lerp toward the target position.
		Vector3 localPosition = transform.localPosition;
		// Mathf.Lerp clamps t to 1. At 60 fps, 120 × 1/60 = 2, so the tile effectively snaps to
		// its target each frame; only below 120 fps does it ease toward it.
		localPosition.z = Mathf.Lerp (localPosition.z, targetZPosTile, RATE_OF_CHANGE * Time.deltaTime);
		transform.localPosition = localPosition;
		
		if (assignedGem != null)
		{
			// Selected or matching gems are left alone so this does not fight their own movement.
			if (assignedGem.selected || assignedGem.isMatching)
			{
				return;
			}
			localPosition = assignedGem.transform.localPosition;
			localPosition.z = Mathf.Lerp(localPosition.z, targetZPosGem, RATE_OF_CHANGE * Time.deltaTime);
			assignedGem.transform.localPosition = localPosition;	
		}		
	}
	
	#endregion
	
	#region State handling
	
	public void onEnterState(TileState newState, TileState oldState)
	{
		// Switches on the state getter, which by now reads the updated model; newState itself is
		// not consulted.
		switch (state)
		{
			case TileState.Normal:
				// Leaving Empty means a blocker was smashed; any other previous state means a lock
				// broke.
				if (oldState == TileState.Empty)
				{
					VFXSystem.createEffect(blockerBreakEffect, transform.position);
					AudioManager.PlaySfx(AudioClips.BlockerSmashed);
				}
				else
				{
					AudioManager.PlaySfx(AudioClips.LockBreak);
					doGlowEffect(() =>
					{				
						m_Lock1.SetActive(false);
						m_Lock2.SetActive(false);
						m_Lock3.SetActive(false);
						lightning();
						VFXSystem.createEffect(VFXEffects.TileLockBreak, transform.position);
					});
				}
				break;
				
			case TileState.Empty:
				m_Blocker.SetActive(true);
				
				// Only the intro path (not event-driven) drops the blocker in.
				if (m_DoNotAnimate)
				{
					Fall(m_Blocker);
				}
				break;
				
			case TileState.KeyedLock:
				// The keyed-lock model is shown and sized only on the tile at
				// Tile.keyedLockRow/keyedLockCol.
				if (assignedBoardSpace.row == Tile.keyedLockRow && assignedBoardSpace.column == Tile.keyedLockCol)
				{
					m_KeyedLock.gameObject.SetActive(true);
					m_KeyedLock.setNumberOfTotalKeyHoles(GameController.instance.currentLevel.numberOfKeysOnLock);
					m_KeyedLock.setNumberOfVisibleKeyHoles(GameController.instance.currentLevel.numberOfKeysOnLock);
				}
				
				if (m_DoNotAnimate)
				{
					Fall(m_KeyedLock.gameObject);
				}
				break;
				
			case TileState.Caged:
			
				// Animated path from a higher cage: hides locks 2 and 3 at the glow peak, leaving
				// only lock 1, and blocks input for 0.3 s.
				if (!m_DoNotAnimate)
				{
					AudioManager.PlaySfx(AudioClips.LockBreak);
					
					doGlowEffect(() =>
						{
							m_Lock3.SetActive(false);
							m_Lock2.SetActive(false);
							m_Lock1.SetActive(true);
							doShakeEffect();
							lightning();
							VFXSystem.createEffect(VFXEffects.TileLockBreak, transform.position);
						});
					m_NoInteractionTime = .3f;
				}
				else
				{
					m_Lock1.SetActive(true);
					Fall(m_Lock1);
				}
				break;
				
			case TileState.Caged2:
				
				// Lock 2 is shown before the branch, so it is visible on both the animated and the
				// intro path.
				m_Lock2.SetActive(true);
				
				if (!m_DoNotAnimate)
				{
					AudioManager.PlaySfx(AudioClips.LockBreak);
					
					doGlowEffect(() =>
						{
							m_Lock3.SetActive(false);
							doShakeEffect();
							lightning();
							VFXSystem.createEffect(VFXEffects.TileLockBreak, transform.position);
						});
					m_NoInteractionTime = .3f;
				}
				else
				{
					Fall(m_Lock2);
				}
				break;
				
			// Caged3 has no break branch: it always shows lock 3 and plays the fall-in.
			case TileState.Caged3:
				m_Lock3.SetActive(true);
				Fall(m_Lock3);
				break;
				
			case TileState.Damaged:
				// The damage animation plays when no game is active, or the mode is neither Clean
				// nor TimeLimited. The integer Range(0,4) picks a variant from 0 to 3.
				if(GameController.instance == null || !GameController.instance.isGameActive || (MainGameScreen.currentLevel.gameMode != GameModes.Clean && MainGameScreen.currentLevel.gameMode != GameModes.TimeLimited) ) {
					var model = GetComponentInChildren<Animator>();
					model.SetInteger("random",UnityEngine.Random.Range(0,4));
					model.SetTrigger("damage");
					
					if (!m_DoNotAnimate)
					{
						m_NoInteractionTime = .3f;
					}
				}
					
				break;
		}
	}
	
	private void lightning ()
	{
		// Needs assignedGem and its matchThatDestroyedThisGem to place the arc; the gem's type
		// colours the particles.
		UIGemMatchEffectExtensions.GemArcPosition gemArcPosition = UIGemMatchEffectExtensions.getArcPositionFromMatch(assignedGem.matchThatDestroyedThisGem,new BoardPosition(row,column));
		GameObject effect = VFXSystem.createEffect(VFXEffects.GemMatchEffect, assignedGem.gameObject.transform.position + new Vector3(0,0,0));
		effect.GetComponent<LightingParticlesColor>().runEffect(assignedGem.type,gemArcPosition);	
	}
	
	public void onLeaveState(TileState oldState)
	{
		// Called before the model is written, so state here is still the state being left.
		switch (state)
		{
			case TileState.Empty:
				m_Blocker.SetActive(false);
				break;
				
			case TileState.KeyedLock:
				m_KeyedLock.gameObject.SetActive(false);
				break;
		}
	}
	
	#endregion
	
	#region Misc. animation
	
	public void FallCallback()
	{
		// Second stage of Fall. It reads the shared fall fields as they are when the callback
		// fires, so they describe the most recent Fall call. It tweens back to the saved position
		// while unspinning from a random offset of up to ±90° per axis.
		LeanTween.moveLocal(fallObj, fallDestination, fallTime).setEase(LeanTweenType.easeOutCubic);
		LeanTween.rotateLocal(fallObj, fallObj.transform.localRotation.eulerAngles, fallTime).setEase(LeanTweenType.easeOutQuad).setFrom(fallObj.transform.localRotation.eulerAngles + new Vector3(UnityEngine.Random.Range(-90f, 90f), UnityEngine.Random.Range(-90f, 90f), UnityEngine.Random.Range(-90f, 90f)));
	}
	
	private void Fall(GameObject obj)
	{
		fallObj = obj;
		float delay = .6f;
		// Gives a fall time of 0.6 to 1.8 seconds.
		fallTime = UnityEngine.Random.Range(.5f, 1.5f) * 1.2f;
		fallDestination = obj.transform.localPosition;
		
		// From and to are the same point, so the object is held 4500 units back for the 0.6 s
		// delay before FallCallback brings it in.
		LeanTween.moveLocal (obj, obj.transform.localPosition + Vector3.back * 4500f, delay).setFrom(obj.transform.localPosition + Vector3.back * 4500f).setOnComplete(FallCallback);
		
		// Input is blocked for fall plus delay. For example, fallTime 1.2 gives 1.8 s, flagged as
		// non-blocking.
		m_NoInteractionTime = fallTime + delay;
		m_NonBlockingNoInteraction = true;
	}
	
	private void doGlowEffect(System.Action onComplete)
	{
		// Glow ramps from 1 to 5 over 0.3 s. At the peak, onComplete runs and a 1.3 s fade from 5
		// to 1 starts on the m_Lock1 object.
		PromisedLeanTween.asPromise(LeanTween.value(gameObject, 1, 5, 0.3f).setEase(LeanTweenType.easeInOutCubic).setOnUpdate(glowLock)).Then(() =>
				{
					LeanTween.value(m_Lock1, 5, 1, 1.3f).setOnUpdate(glowLock).setEase(LeanTweenType.easeOutSine);
					if (onComplete != null)
					{
						 onComplete();
					}
				});
	}
	
	private void doShakeEffect()
	{
		LeanTween.value(gameObject, 0f, 1f, 0.3f).setOnUpdate(updateLockShake).setOnComplete(completeLockShake);
	}
	
	private void glowLock(float l)
	{
		// All three lock materials get the same amplifier value, so locks glow together whichever
		// ones are visible.
		glowHotEffect (m_Lock1.GetComponent<MeshRenderer> ().material,l);
		glowHotEffect (m_Lock2.GetComponent<MeshRenderer> ().material,l);
		glowHotEffect (m_Lock3.GetComponent<MeshRenderer> ().material,l);
	}
	
	public void glowHotEffect(Material m, float value)
	{
		m.SetFloat ("_DiffuseAmplifier", value); 
		m.SetFloat ("_SpecularAmplifier", value);
	}

	private void updateLockShake(float t)
	{
		// Shake frequencies are 4π and 3π, with amplitude 15·(1−t) decaying to 0. At t = 0.5, sinX
		// = 0 and sinY = 1, so the offset is (0, 7.5); z is kept from lock 1.
		float sinX = Mathf.Sin(t * Mathf.PI * 4);
		float sinY = Mathf.Sin((t + 1) * Mathf.PI * 3);
		Vector3 pos = new Vector3(sinX, sinY, 0) * 15 * (1 - t);
		pos.z = m_Lock1.transform.localPosition.z;
		m_Lock1.transform.localPosition = pos;
		m_Lock2.transform.localPosition = pos;
		m_Lock3.transform.localPosition = pos;
	}
	
	private void completeLockShake()
	{
		// Resets x and y to 0 for all locks, keeping lock 1's z.
		Vector3 pos = new Vector3(0, 0, 0);
		pos.z = m_Lock1.transform.localPosition.z;
		m_Lock1.transform.localPosition = pos;
		m_Lock2.transform.localPosition = pos;
		m_Lock3.transform.localPosition = pos;
	}
	#endregion
	
	#region Events
	
	public void onTileStateChanged (TileStateChangedEvent e)
	{		
		// The event is broadcast to every tile; only the matching cell reacts.
		if (e.row != row || e.column != column)
		{
			return;
		}
		
		// Achievement hooks run only during an active game and receive the incoming state together
		// with the current, still-old state.
		if(GameController.instance != null && GameController.instance.isGameActive) {
			((LostGemsAchievements.LegendaryLockbreaker)Achievements.LegendaryLockbreaker).onTileStateChangedCalledByUI(new TileStateChangedEvent(row, column, e.newState, state));
			((LostGemsAchievements.ExpertLockbreaker)Achievements.ExpertLockbreaker).onTileStateChangedCalledByUI(new TileStateChangedEvent(row, column, e.newState, state));
			((LostGemsAchievements.LockBreaker)Achievements.LockBreaker).onTileStateChangedCalledByUI(new TileStateChangedEvent(row, column, e.newState, state));
		}
		
		// Cleared only around this assignment, so event-driven changes play break animations
		// rather than the fall-in.
		m_DoNotAnimate = false;
		state = e.newState;
		m_DoNotAnimate = true;
	}
	
	public void onAwaitingNextPowerPhase (AwaitingNextPowerPhaseEvent e)
	{
		// "space-click" arms any tile for one tap. "blocker-swap" arms only Empty tiles for
		// dragging and makes them bob.
		if (e.action.Equals("space-click"))
		{
			shallBeClicked = true;
		}
		else if (e.action.Equals("blocker-swap"))
		{
			
			if (state == TileState.Empty)
			{
				shallBeSwapped = true;
				frenzyBounce = true;
			}
			// Under SlidePuzzle, the two-tap flag is set even on tiles that are not blockers.
			if (e.type == PowerType.SlidePuzzle)
			{
				m_canTwoTapSwapTile = true;
			}
		}
	}
	
	public void onKeyUsed(KeyUsedEvent e)
	{
		if (row != Tile.keyedLockRow || column != Tile.keyedLockCol)
		{
			return;		
		}
		
		// The visible count is computed now but applied after a 2.6 s tween, clamped at 0.
		int numVisibleKeys = MainGameScreen.currentLevel.numberOfKeysOnLock - e.numKeysUsed;
		LeanTween.value(gameObject, 0f, 1f, 2.6f).setOnComplete(() => {
					GameObject nextLock = m_KeyedLock.getNextLock();
					if (nextLock != null)
					{
						VFXSystem.createEffect (VFXEffects.TileLockBreak, nextLock.transform.position);
					}
				
					m_KeyedLock.setNumberOfVisibleKeyHoles(numVisibleKeys > 0 ? numVisibleKeys : 0);
				});
	}
	
	#endregion
	
	#region Touches
	
	internal static bool tryTwoTapSwapTile(UIGem gem)
	{
		if(s_twoTapSwapTile == null || gem == null)
		{
			return false;
		}
		
		int tileRow = s_twoTapSwapTile.row ;
		int tileColumn = s_twoTapSwapTile.column;
		int gemRow = gem.row;
		int gemColumn = gem.column;
		// Manhattan distance must be 1, which means an orthogonal neighbour: tile (2,3) with gem
		// (2,4) passes, while (3,4) gives 2 and is rejected.
		int distance = Mathf.Abs(tileRow - gemRow) + Mathf.Abs(tileColumn - gemColumn);
		if(distance != 1)
		{
			return false;
		}
		
		Direction swap = DirectionExtensions.Classify(tileRow,tileColumn, gemRow, gemColumn);
		// The tile is tweened back to its current position; the actual board move is carried by
		// the submitted event.
		s_twoTapSwapTile.homePosition = s_twoTapSwapTile.transform.position;
		s_twoTapSwapTile.lastDirection = swap;
		
		
		LeanTween.move (s_twoTapSwapTile.gameObject , s_twoTapSwapTile.homePosition , 1f).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation);
		
		EventController.submitEvent(new NextPowerPhaseEvent("blocker-swapped", s_twoTapSwapTile.row, s_twoTapSwapTile.column, swap));
		if(s_twoTapSwapTile != null)
		{
			s_twoTapSwapTile.m_canTwoTapSwapTile = false;
		}
		s_twoTapSwapTile = null;
		
		return true;
	}

		
	public bool onTouchBegin (Vector2 pos)
	{
		// Plays the hammer, then submits "click" in its callback. Returns false, so the touch is
		// not captured for moves.
		if (shallBeClicked)
		{
			MainGameScreen.Instance.doHammerAnimation( new BoardPosition(row,column),()=>{
				EventController.submitEvent(new NextPowerPhaseEvent("click", row, column));
			});
				
			return false;
		}
		else if (shallBeSwapped)
		{
			// Records the drag origin and home position, stops the bob and registers this tile as
			// the two-tap candidate. Returns true so onTouchMove and onTouchEnd follow.
			startTouchPos = pos;
			homePosition = transform.position;
			frenzyBounce = false;
			
			approvedMove = false;

			s_twoTapSwapTile = this;
			m_canTwoTapSwapTile = true;

			return true;
		}
		else
		{
			return false;			
		}
	}
	
	public void onTouchMove (Vector2 pos)
	{		
		// Converts the screen drag into a world delta: the tile is projected to the screen, the
		// drag is added, and the result is projected back.
		Vector2 amountToMove = pos - startTouchPos;
		Vector3 homeTouchPos =   Camera.main.WorldToScreenPoint(transform.position);
		Vector3 worldPosition = Camera.main.ScreenToWorldPoint(homeTouchPos + (Vector3)amountToMove);
		
		amountToMove =  worldPosition - transform.position;
		
			
		Direction direction = DirectionExtensions.Classify(amountToMove);
		
        float movedDist, errorDist;
		switch (direction)
		{
		case Direction.Left:
        case Direction.Right:
            movedDist = Mathf.Abs(amountToMove.x);
            errorDist = Mathf.Abs(amountToMove.y);
            break;
        default:
            movedDist = Mathf.Abs(amountToMove.y);
            errorDist = Mathf.Abs(amountToMove.x);
            break;
        }
		// Ratio of off-axis to on-axis movement; under 0.01 of on-axis travel it is 9999, counting
		// as off-axis. A drag of (100, 30) gives 0.3 and is allowed against the 0.8 default; (100,
		// 90) gives 0.9 and is not.
		float ratio = movedDist > 0.01f ? errorDist / movedDist : 9999;
		float maxDistance = m_DistanceToMove;

		// An off-axis drag either ends the gesture once it exceeds the distance, or snaps the tile
		// home.
		if (ratio > m_MaxRatioErrorToSwap)
		{
			if (movedDist > maxDistance)
			{				
				onTouchEnd();
			}
			else
			{                
                transform.position = homePosition;
			}
			return;
		}
		
		// Past m_DistanceToMove (default 120 world units), the swap is committed once and
		// approvedMove stops onTouchEnd from cancelling.
		if (movedDist > maxDistance)
		{
			
			Vector3 tilePos = transform.position;			
			lastDirection = direction;
			
			if (shallBeSwapped)
			{
				LeanTween.move (gameObject, homePosition, 1f).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation);
				EventController.submitEvent(new NextPowerPhaseEvent("blocker-swapped", row, column, lastDirection));
				approvedMove = true;
			}
			m_canTwoTapSwapTile = false;
			return;
			
		}
		else
		{
            // The tile follows the finger along the chosen axis only, starting from homePosition;
            // the unit vector's y component is negated when applied.
            Vector2 unitVector = direction.UnitVector();
            Vector3 newTilePos = homePosition;            
            newTilePos.x += unitVector.x * movedDist;
            newTilePos.y += -unitVector.y * movedDist;
            transform.position = newTilePos;
			
			#region moved but not enought to trigger swap
			m_canTwoTapSwapTile = false;
			return;
			#endregion
		}
	}
	
	public void onTouchEnd ()
	{
		// The slide-puzzle power is cancelled unless a swap was approved, or the tile is still a
		// two-tap candidate (touched without dragging).
		if(!approvedMove && !m_canTwoTapSwapTile)
		{
			EventController.submitEvent(new CancelPowerEvent(PowerType.SlidePuzzle, false));
		}
	}
	
	public void onPowerActivated(PowerActivatedEvent e)
	{
	
		if (e.type == PowerType.Frenzy)
		{
			frenzyBounce = true;
		}
		if (e.type == PowerType.SlidePuzzle)
		{
			m_canTwoTapSwapTile = true;
		}
		
		// Snapshots the resting position for later snap-backs and lowers.
		homePosition = transform.position;
	}
	
	public void onPowerFinished(PowerFinishedEvent e)
	{
		shallBeClicked = false;
		shallBeSwapped = false;
		frenzyBounce = false;
		m_canTwoTapSwapTile = false;
		s_twoTapSwapTile = null;
	}
	
	public void onPowerCancelled(PowerCancelledEvent e)
	{
		if (shallBeSwapped)
		{
			// Only a tile armed for swapping can have been dragged, so only it is sent home.
			LeanTween.move(gameObject, homePosition , 1f).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation);
		}		
		
		shallBeClicked = false;
		shallBeSwapped = false;
		frenzyBounce = false;
		m_canTwoTapSwapTile = false;
		s_twoTapSwapTile = null;
	}
	
	#endregion

	#region Raising and lowering animations
	
	public void cancelRaise ()
	{
		LeanTween.cancel (gameObject);
		// Jumps straight to the raised end point instead of tweening, and clears the gem's
		// transition flag.
		gameObject.transform.position = homePosition + new Vector3(0, 0, -raiseAmount);
		
		if (assignedGem != null)
		{
			LeanTween.cancel(assignedGem.gameObject);
			assignedGem.gameObject.transform.position = homePosition + new Vector3(0, 0, -raiseAmount);
			assignedGem.inTransition = false;
		}
	}
	
	public void raiseTile ()
	{
		if (isRaised)
		{
			return;
		}
		
		// Captured before raising; lowerTile returns the tile and gem here.
		homePosition = transform.position;
		
		LeanTween.cancel (gameObject);
		LeanTween.moveLocal (gameObject, transform.localPosition + new Vector3(0f, 0f, -raiseAmount), lowerRaiseAnimationTime).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation);
		// Submitted when raising starts; lowerTile sends the matching AnimationCompletedEvent once
		// its move and rotation both finish.
		EventController.submitEvent(new AwaitingAnimationCompletedEvent(new BoardPosition(row, column)));
		
		if (assignedGem != null)
		{
			LeanTween.cancel(assignedGem.gameObject);
			LeanTween.moveLocal(assignedGem.gameObject, assignedGem.transform.localPosition + new Vector3(0f, 0f, -raiseAmount), lowerRaiseAnimationTime).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation);	
			assignedGem.inTransition = true;
		}
		
		isRaised = true;
	}
	
	public void lowerTile ()
	{
		if (!isRaised)
		{
			return;
		}
		LeanTween.cancel(gameObject);
		
		// Move, then rotate, in sequence. isRaised stays true until both finish, so a raiseTile
		// call during lowering returns early.
		PromisedLeanTween.asPromise(LeanTween.move (gameObject, homePosition, lowerRaiseAnimationTime).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation))
			.Then(() => PromisedLeanTween.asPromise(LeanTween.rotateLocal (gameObject, Vector3.zero, lowerRaiseAnimationTime).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation)))
			.Then(() =>
			{
				isRaised = false;
				EventController.submitEvent(new AnimationCompletedEvent(new BoardPosition(row, column)));
			});
		
		if (assignedGem != null)
		{
			LeanTween.cancel(assignedGem.gameObject);
			
			PromisedLeanTween.asPromise(LeanTween.move(assignedGem.gameObject, homePosition, lowerRaiseAnimationTime).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation))
			.Then(() =>
			{
				LeanTween.rotateZ (assignedGem.gameObject, 0f, lowerRaiseAnimationTime).setEase(MainGameScreen.Instance.frontendProperties.bouncingAnimation);	
				assignedGem.inTransition = false;
			});
			
			// Set immediately and cleared in the callback after the gem's move completes.
			assignedGem.inTransition = true;
		}
	}
	
	public void setNewHome (int row, int column, Vector3 realPosition)
	{
		this.row = row;
		this.column = column;
		homePosition = realPosition;
	}
	
	public void moveToHome ()
	{
		LeanTween.move (gameObject, homePosition, 1f).setEase(LeanTweenType.easeOutBack);
		LeanTween.rotateLocal (gameObject, Vector3.zero, 1f).setEase(LeanTweenType.easeOutBack);
		
		if (assignedGem != null)
		{
			LeanTween.move(assignedGem.gameObject, homePosition, 1f).setEase(LeanTweenType.easeOutBack);	
			LeanTween.rotateZ(assignedGem.gameObject, 0f, 1f).setEase(LeanTweenType.easeOutBack);
		}
	}
	#endregion
	
	public int move (Vector3 additional)
	{
		int moveRow = 0;
		
		// C# % keeps the sign, so offsets fold into (−1400, 1400) and (−1430, 1430).
		additional.x = additional.x % 1400f;
		additional.y = additional.y % 1430f;
	
		Vector3 newPosition = homePosition + new Vector3(0f, 0f, -raiseAmount) + additional;
		
		// The y window [−650, 780] is 1430 wide and the x window [−1055, 345] is 1400 wide, so one
		// out-of-range position wraps back inside. For example, y 900 becomes −530 and returns 1.
		if (newPosition.y < -650f)
		{
			
			newPosition.y += 1430f;
			moveRow = -1;
		}
		
		if (newPosition.y > 780f)
		{
			
			newPosition.y -= 1430f;
			moveRow = 1;
		}

		// The x checks run after the y checks, so an x wrap overwrites the value that y set.
		if (newPosition.x < -1055f)
		{	
			newPosition.x += 1400f;
			moveRow= -1;
		}
		
		if (newPosition.x > 345f)
		{
			newPosition.x = newPosition.x - 1400f;
			moveRow = 1;		
		}
		
		transform.position = newPosition;
		if (assignedGem != null)
		{
			assignedGem.transform.position = newPosition;
		}
		
		return moveRow;
	}
}

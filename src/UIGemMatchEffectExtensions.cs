/*
 * Extension helpers that play a board gem's break animation, chosen by the gem's type and by what
 * broke it, and then invoke a completion callback. Key gems fly to the next keyed lock. Normal and
 * bomb breaks glow and burst ordinary gems, shrink match-4 and match-5 gems, or fire diagonal arcs
 * for MatchX gems. Hammer breaks burst at once. Most paths tell the gem's tile to demote its state
 * partway through, using LeanTween value tweens as timers. Two helpers read the match that
 * destroyed a gem to find which neighbours belong to it and whether it ran in a row, a column or
 * both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

static public class UIGemMatchEffectExtensions
{

	/// <summary>
	/// Orientation of the destroying match relative to the gem, as returned by getMType.
	/// </summary>
	public enum MatchGemType
	{
		IN_VERTICAL,
		IN_HORIZONTAL,
		IN_BOTH,
		IN_OTHER
	}

	/// <summary>
	/// Marks which of a gem's four orthogonal neighbours were in the same match; every flag starts
	/// false.
	/// </summary>
	public class GemArcPosition
	{
		public bool isLeft = false;
		public bool isRight = false;
		public bool isUp = false;
		public bool isDown = false;
	}

	public static void doMatchAnimation (this UIGem source, GemBreakCause cause, Action onAnimationFinished)
	{
		
		// Key gems always take the key animation, whatever the cause.
		if (source.type == GemType.Key) {
			doKeyDestroyAnimation (source, onAnimationFinished);
			return;
		}
		
		// Bomb and NormalMatch share one path; any other cause calls the callback immediately with
		// no animation.
		switch (cause) {
		case GemBreakCause.Bomb:
			doNormalMatchAnimation (source, onAnimationFinished);
			break;
		case GemBreakCause.NormalMatch:
			doNormalMatchAnimation (source, onAnimationFinished);
			break;
		case GemBreakCause.Hammer:
			doBreakByHammer (source, onAnimationFinished);
			break;
		default:
			onAnimationFinished ();
			break;
		}
	}

	static Vector3 getLockPosition ()
	{
		// The tile object is found by name with one-based column then row; for example,
		// keyedLockCol 2 and keyedLockRow 4 give "Tile (3, 5)".
		int column = Tile.keyedLockCol;
		int row = Tile.keyedLockRow;

			
		GameObject lockGo = GameObject.Find ("Tile (" + (column + 1) + ", " + (row + 1) + ")");
		if (null == lockGo) {
			throw new ApplicationException ("I tried to find a lock at ("+(column + 1)+", "+(row + 1)+ ")[c+1,r+1] but couldn't find any!");
		}
		UIKeyedLock keyedLock = lockGo.FindChildByName ("KeyedLock").GetComponent<UIKeyedLock> ();
		GameObject nextLock = keyedLock.getNextLock ();
		// When the lock has no next lock, the key flies to Vector3.zero.
		if (nextLock != null)
			return nextLock.transform.position;
		else
			return Vector3.zero;
	}

	static void doKeyDestroyAnimation (UIGem source, Action onAnimationFinished)
	{
		Vector3 lockPosition = getLockPosition ();
		// The midpoint between gem and lock. The first leg aims there, shifted 350 units along
		// negative z.
		Vector3 controlPoint = ((lockPosition - source.transform.position) * 0.5f) + source.transform.position;

		GameObject keyGo = source.gameObject.FindChildByName ("Key");

		Animator anim = keyGo.GetComponent<Animator> ();
		anim.SetBool ("isActive1", true);

		// Three chained tweens run in turn: 0.3 s to the shifted midpoint, 0.3 s onto the lock,
		// then a 2 s wait after setting the second animator flag before the sound and the
		// callback.
		LeanTween.move (source.gameObject, controlPoint + (Vector3.back * 350), 0.3f).setOnComplete (
			() => {
			LeanTween.move (source.gameObject, lockPosition, 0.3f).setOnComplete (
					() => {
						anim.SetBool ("isActive2", true);
						LeanTween.value (source.gameObject, 0, 1, 2).setOnComplete (
							()=>{
								AudioManager.PlaySfx(AudioClips.MatchKeyAndLock);
								if(onAnimationFinished != null)
									onAnimationFinished();
							}
						);
					}
			
				);
			}
		);
	}

	static void doNormalMatchAnimation (UIGem source, Action onAnimationFinished)
	{
		// Match-4 gems and match-5 power gems shrink via the bomb animation. Other special gems
		// also shrink, except MatchX gems, which get the arc animation.
		if (source.type.isMatch4Gem () || source.type == GemType.PowerGemMatch5) {
			doBombAnimation (source, onAnimationFinished);
			return;
		}

			
		if (source.type.isSpecialGem ()) {
			if(source.type == GemType.PowerGemMatchX) doMatchXAnimation (source, onAnimationFinished);
			else doBombAnimation(source, onAnimationFinished);
			return;
		}

		GameObject twinkle = VFXSystem.createEffect (VFXEffects.TwinkleEffect, source.transform.position);
		if (null != twinkle) {
			twinkle.transform.parent = source.transform;
		}

		// The material is stored only if none is stored yet, so later calls keep the first one
		// recorded.
		if (null == source.m_OriginalMaterial) {
			source.m_OriginalMaterial = source.myRenderer.sharedMaterial;
		}

		// Cancels the gem's running tweens, then drives glowHotEffect with values 0 to 10 over 0.3
		// s on an ease-in curve.
		LeanTween.cancel (source.gameObject);
		LeanTween.value (source.gameObject, 0, 10, 0.3f)
			.setEase (LeanTweenType.easeInCirc)
				.setOnUpdate (source.glowHotEffect)
				.setOnComplete (() => {
			VFXSystem.createEffect (source.m_BombFXPrefab, source.gameObject.transform.position + Vector3.back * 50);
			// After the glow, every renderer on the gem and its children is hidden before the
			// match effect appears.
			source.GetComponents<MeshRenderer> ().forEach (r => r.enabled = false);
			source.GetComponentsInChildren<MeshRenderer> ().forEach (r => r.enabled = false);
		
			// A 0.01 s tween serves as a short delay before the match effect is spawned.
			LeanTween.value (source.gameObject, 0, 1, 0.01f).setOnComplete (() => {
				MatchGemType mType = source.getMType();
				GemArcPosition gemArcPositionFromMatch = 
				getArcPositionFromMatch(source.matchThatDestroyedThisGem, new BoardPosition(source.row, source.column));
				GameObject go = (VFXSystem.createEffect (VFXEffects.GemMatchEffect, source.gameObject.transform.position + new Vector3(0,0,0)));
				if (null != go) {
					go.GetComponent<LightingParticlesColor> ().runEffect (source.type,  gemArcPositionFromMatch);
				}
				// The tile is demoted at 0.15 s and the callback fires at 0.5 s, so completion is
				// reported after the tile change.
				LeanTween.value (source.gameObject, 0, 1, 0.15f).setOnComplete (() => {
					source.assignedTile.onTileStateChanged (new TileStateChangedEvent (source.row, source.column, source.assignedTile.state.DemotesTo (), source.assignedTile.state));
				});
				LeanTween.value (source.gameObject, 0, 1, 0.5f).setOnComplete (() => {
					onAnimationFinished ();
				});
			});
		});
	}

	static void doBreakByHammer (UIGem source, Action onAnimationFinished)
	{

		// Four identical bursts at one point; the tile demotion, hiding and callback all happen in
		// this same call, with no delay.
		VFXSystem.createEffect (source.m_BombFXPrefab, source.gameObject.transform.position + Vector3.back * 50);
		VFXSystem.createEffect (source.m_BombFXPrefab, source.gameObject.transform.position + Vector3.back * 50);
		VFXSystem.createEffect (source.m_BombFXPrefab, source.gameObject.transform.position + Vector3.back * 50);
		VFXSystem.createEffect (source.m_BombFXPrefab, source.gameObject.transform.position + Vector3.back * 50);
		
		source.assignedTile.onTileStateChanged (new TileStateChangedEvent (source.row, source.column, source.assignedTile.state.DemotesTo (), source.assignedTile.state));
		
		source.GetComponents<MeshRenderer> ().forEach (r => r.enabled = false);
		source.GetComponentsInChildren<MeshRenderer> ().forEach (r => r.enabled = false);
		onAnimationFinished ();

	}
	
	static void doBombAnimation (UIGem source, Action onAnimationFinished)
	{
		VFXSystem.createEffect (source.m_BombFXPrefab, source.transform.position + Vector3.back * 50);
		float animationTime = 0.8f;
		// Shrinks the gem to zero over 0.8 s; tile demotion and callback wait for the shrink to
		// end.
		LeanTween.scale (source.gameObject, Vector3.zero, animationTime).setEase (LeanTweenType.easeOutSine).setOnComplete (
		    (object a) => {
			source.assignedTile.onTileStateChanged (new TileStateChangedEvent (source.row, source.column, source.assignedTile.state.DemotesTo (), source.assignedTile.state));
			onAnimationFinished ();
		});
	}

	static void doMatchXAnimation (UIGem source, Action onAnimationFinished)
	{
		List<BoardPosition> affectedGems = new List<BoardPosition>();

		// Walks the four diagonals out to distance 7. With i = 0, all four entries are the gem's
		// own cell.
		for(int i = 0; i < 8; i++)
		{
			affectedGems.Add(new BoardPosition(source.row - i, source.column - i));
			affectedGems.Add(new BoardPosition(source.row - i, source.column + i));
			affectedGems.Add(new BoardPosition(source.row + i, source.column - i));  
			affectedGems.Add(new BoardPosition(source.row + i, source.column + i));   
		}

		// Keeps cells on an 8 by 8 board; for example, from row 6, column 1, the up-left diagonal
		// keeps only i = 0 and i = 1.
		affectedGems = affectedGems.filter (pos => pos.column >= 0 && pos.column < 8 && pos.row >= 0 && pos.row < 8);

		affectedGems.forEach (affectedGem => {

			BoardPosition oGem = new BoardPosition(affectedGem.row, affectedGem.column);
			BoardPosition sGem = new BoardPosition(source.row, source.column);
			
			// Arc size and angle come from the cell offset. For example, 3 steps down-right give
			// length about 4.24, startSize about 191, and angle Atan2(3,3) = 45 minus 90, which is
			// -45. The gem's own cell gives size 0.
			var length = (new Vector2(oGem.column, oGem.row) - new Vector2(sGem.column, sGem.row)).magnitude;
			float angle = (Mathf.Rad2Deg * Mathf.Atan2(oGem.column - sGem.column, oGem.row - sGem.row)) - 90;

			if(MainGameScreen.Instance != null && MainGameScreen.Instance.board != null) {
				GameObject tmp = VFXSystem.createEffect(VFXEffects.ElectricArc, MainGameScreen.Instance.board.GetPositionFor(sGem.row, sGem.column) - new Vector3(0f, 0f, 50f), Quaternion.Euler(new Vector3(0, 0, angle)));
				if (null != tmp) {
				tmp.GetComponentInChildren<ParticleSystem>().startLifetime *= 4;
				tmp.GetComponentInChildren<ParticleSystem>().startSize = (45 * length);
				}
			}
		});


		// The callback fires after 1 s, separately from the 0.8 s shrink and the 0.15 s tile
		// demotion started below.
		LeanTween.value(source.gameObject, 0, 1, 1).setOnComplete(() =>
		                                                          { 
			if(onAnimationFinished != null)
				onAnimationFinished();
		});

		VFXSystem.createEffect (source.m_BombFXPrefab, source.transform.position + Vector3.back * 50);
		float animationTime = 0.8f;
		LeanTween.scale (source.gameObject, Vector3.zero, animationTime).setEase (LeanTweenType.easeOutSine);
		LeanTween.value(source.gameObject, 0, 1, 0.15f).setOnComplete(() => {
			source.assignedTile.onTileStateChanged (new TileStateChangedEvent (source.row, source.column, source.assignedTile.state.DemotesTo (), source.assignedTile.state));
		});
		
		if(MainGameScreen.Instance != null)
		{
		    AudioManager.PlaySfx(AudioClips.SpecialGemPearlTriggered2);
		}
	}

	// this finds the direction of the arc in relation to the position in question
	public static GemArcPosition getArcPositionFromMatch(Match match, BoardPosition positionInQuestion) {
		// A null or empty match gives all flags false. Otherwise each match gem directly above,
		// below, right or left of the position sets the matching flag; diagonal or farther gems
		// set nothing.
		if(match == null || match.gems == null || match.gems.Count == 0)
			return new GemArcPosition(); // default

		GemArcPosition toRet = new GemArcPosition();

		for(int i = 0; i < match.gems.Count; i++) {
			var gem = match.gems[i];
			if(gem.row == positionInQuestion.row - 1 && gem.column == positionInQuestion.column) {
				toRet.isUp = true;
			} else if(gem.row == positionInQuestion.row + 1 && gem.column == positionInQuestion.column) {
				toRet.isDown = true;
			} else if(gem.row == positionInQuestion.row && gem.column == positionInQuestion.column + 1) {
				toRet.isRight = true;
			} else if(gem.row == positionInQuestion.row && gem.column == positionInQuestion.column - 1) {
				toRet.isLeft = true;
			}
		}

		return toRet;
	}

	public static MatchGemType getMType (this UIGem source)
	{
		// A missing gem or missing match data gives IN_OTHER.
		if (null == source || null == source.matchThatDestroyedThisGem || null == source.matchThatDestroyedThisGem.gems || source.matchThatDestroyedThisGem.gems.Count == 0) {
			return MatchGemType.IN_OTHER;
		}
		
		bool horizontal = false;
		bool vertical = false;
		// Other gems in the same row set horizontal and those in the same column set vertical; the
		// gem's own cell is skipped.
		source.matchThatDestroyedThisGem.gems.forEach (gem => {			
			if(gem.row == source.row && gem.column == source.column) {
				// we don't want to match with ourselves
			} else if(gem.row == source.row) {
				horizontal = true;
			} else if(gem.column == source.column) {
				vertical = true;
			}
		});
		
		if(horizontal && vertical)
			return MatchGemType.IN_BOTH;

		if(horizontal)
			return MatchGemType.IN_HORIZONTAL;

		// With neither flag set, as when the match holds only this gem, the result is IN_VERTICAL,
		// not IN_OTHER.
		return MatchGemType.IN_VERTICAL;
	}

}

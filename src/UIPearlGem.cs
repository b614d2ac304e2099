/*
 * A board gem whose action draws electric arcs from itself to every board gem of the matched type,
 * compared after typeIgnorePower, and plays two sounds. The m_ActionTaken flag lets the action run
 * only once per gem. While doIdleAnimation is set, Update also fires idle arcs at random
 * intervals. oldEffect with findWayFromTo instead draws lightning along a stepped grid path to
 * each target.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPearlGem : UIGem
{
	
	/// <summary>
	/// Idle arcs fire only while this is true; it starts false.
	/// </summary>
	bool doIdleAnimation = false;
	
	/// <summary>
	/// Seconds until the next idle arc. After each arc a new delay between 1.5 and 4.5 seconds is
	/// drawn.
	/// </summary>
	float arcCoolDown = 1.0f;
	
	// Update is called once per frame
	public override void Update ()
	{
		base.Update ();

		if (doIdleAnimation) 
		{
			arcCoolDown -= Time.deltaTime;
			if (arcCoolDown <= 0) 
			{
				arcCoolDown = Random.Range (1.5f, 4.5f);
				//Idle arc.
				GameObject go = VFXSystem.createEffect (VFXEffects.ElectricArc, transform.position + new Vector3 (0, 0, -80), Quaternion.Euler (new Vector3 (Random.Range (0f, 360f), 90, 0)));
			}
		}
	}
	
	public override void doAction (UIGem other, GemType matchedType)
	{
		// After the first call, repeated calls return here without effect.
		if (m_ActionTaken) 
		{
			return;
		}

		m_ActionTaken = true;

		var dRow = (other != null ? other.row : row);
		var dColumn = (other != null ? other.column : column);

		// play audio
		AudioManager.PlaySfx(AudioClips.SpecialGemPearlTriggered);
		newEffect(matchedType);
	}
	
	void newEffect (GemType matchedType)
	{
		List<BoardPosition> affectedPositions = findGemsOfSameType (matchedType);
		
		affectedPositions.forEach(affectedGem => {
			BoardPosition oGem = new BoardPosition(affectedGem.row, affectedGem.column);
			BoardPosition sGem = boardPosition;

			// Arc length is the cell distance times 45 for particle size, and the angle is
			// Atan2(column delta, row delta) minus 90. For example, a target 4 columns right gives
			// size 180 and angle 0.
			var length = (new Vector2(oGem.column, oGem.row) - new Vector2(sGem.column, sGem.row)).magnitude;
			float angle = (Mathf.Rad2Deg * Mathf.Atan2(oGem.column - sGem.column, oGem.row - sGem.row)) - 90;
			GameObject tmp = VFXSystem.createEffect (VFXEffects.ElectricArc, MainGameScreen.Instance.board.GetPositionFor (sGem.row, sGem.column) - new Vector3(0f,0f,50f), Quaternion.Euler (new Vector3 (0, 0, angle)));
			tmp.GetComponentInChildren<ParticleSystem>().startLifetime *= 4;
			tmp.GetComponentInChildren<ParticleSystem>().startSize = (45 * length);
		});

		AudioManager.PlaySfx(AudioClips.SpecialGemPearlTriggered2);

	}

	void oldEffect(GemType matchedType)
	{
		List<BoardPosition> affectedPositions = findGemsOfSameType (matchedType);
		
		affectedPositions.forEach (affectedGem => {
			BoardPosition dGem = new BoardPosition(affectedGem.row, affectedGem.column);
			BoardPosition pGem = boardPosition;
			
			List<BoardPosition> wayPositions = findWayFromTo (pGem, dGem);

            for (int i = 0; i < wayPositions.Count - 1; i++)
            {
                BoardPosition start = wayPositions[i];
                BoardPosition end = wayPositions[i + 1];
                // Right keeps angle 0, Down is 90, Left 180 and Up 270; any other direction keeps
                // 0.
                Direction dir = (new Vector2(end.column - start.column, end.row - start.row)).Classify();

                float angle = 0;
                if (dir == Direction.Down) {
                    angle = 90;
                }
                else if (dir == Direction.Left)
                {
                    angle = 180;
                }
                else if (dir == Direction.Up)
                {
                    angle = 270;
                }
                VFXSystem.createEffect(VFXEffects.LightningEffect.prefab, MainGameScreen.Instance.board.GetPositionFor(start.row, start.column), Quaternion.Euler(new Vector3(0, 0, angle))); 
                VFXSystem.createEffect(VFXEffects.LightningEffect.prefab, MainGameScreen.Instance.board.GetPositionFor(start.row, start.column), Quaternion.Euler(new Vector3(0, 0, angle))); 
            }
		});
		
		AudioManager.PlaySfx (AudioClips.SpecialGemPearlTriggered2);	
	}
	
	List<BoardPosition> findGemsOfSameType (GemType type)
	{
		List<BoardPosition> toRet = new List<BoardPosition> ();
		Board board = MainGameScreen.Instance.currentBoard;
		
		// Scans the current board row by row, collecting each non-empty cell whose type matches
		// once power is ignored.
		for (int r = 0; r < board.height; r++) {
			for (int c = 0; c < board.width; c++) {
				if (board.getGem (r, c) != null && board.getGem (r, c).type.typeIgnorePower () == type.typeIgnorePower ()) {
					toRet.Add (new BoardPosition (r, c));
				}
			}
		}
		return toRet;
	}
	
	// bresenham style
	List<BoardPosition> findWayFromTo (BoardPosition start, BoardPosition end)
	{
		List<BoardPosition> toRet = new List<BoardPosition> ();
		toRet.Add (start);

		int r = start.row;
		int c = start.column;
		Vector2 e = new Vector2 (end.column, end.row);
		
		// Each step moves one cell along the column or the row, whichever ends nearer the target
		// by squared distance; ties move the column.
		int xDir = (start.column > end.column ? -1 : 1);
		int yDir = (start.row > end.row ? -1 : 1);
		
		// The loop stops once either the row or the column reaches the target, and the end is then
		// appended. For example, (0,0) to (2,3) gives (0,0), (0,1), (0,2), (1,2), (1,3), (2,3).
		while (r != end.row && c != end.column) {
			Vector2 first = new Vector2 (c + xDir, r);
			Vector2 second = new Vector2 (c, r + yDir);

			var firstDist = (first - e).sqrMagnitude;
			var secondDist = (second - e).sqrMagnitude;

			if (firstDist > secondDist) {
				r += yDir;
			} else {
				c += xDir;
			}
			
			toRet.Add (new BoardPosition (r, c));
		}

		toRet.Add (end);
		return toRet;
	}
	 
}

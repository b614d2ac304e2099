/*
 * Carries a running point total, the points just added and an optional world position.
 */
using UnityEngine;

public class PlayerScoredEvent : Event {
	public PlayerScoredEvent(int totalPoints, int newPoints, Vector3 position) {
		this.TotalPoints = totalPoints;
		this.NewPoints = newPoints;
		this.position = position;
	}

	/// <summary>
	/// Without a position argument, position falls back to Vector3.zero.
	/// </summary>
	public PlayerScoredEvent(int totalPoints, int newPoints) {
		this.TotalPoints = totalPoints;
		this.NewPoints = newPoints;
		this.position = Vector3.zero;
	}

	public int TotalPoints { get ; private set ; }
	public int NewPoints { get ; private set ; }
	public Vector3 position { get ; private set ; }

}

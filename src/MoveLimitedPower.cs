/*
 * A power that ends after a number of swaps or when the base reports it finished. OnSwap counts
 * the swaps, and ForceFinish sets the count to the limit so that IsFinished reports true.
 */
using System;
using UnityEngine;

public class MoveLimitedPower : PowerBase
{
	public int m_MovesMade = 0;
	public int m_TotalMoves = 10;

	public MoveLimitedPower(PowerType type, GemType assignedGemType, int initial, int incremental, string amount, string parameter, Upgrade[] upgrades)
		: base(type, assignedGemType, initial, incremental, amount, parameter, upgrades) {
	}

	public void OnSwap() {
		m_MovesMade++;
	}

	public void SetAmount(string param) {
		int value;
		// Text that is not a number keeps the previous limit, 10 unless it was set before.
		if (Int32.TryParse (param, out value)) {
			m_TotalMoves = value;
		}
	}

	public override bool IsFinished() {
		if (base.IsFinished()) return true;

		return m_MovesMade >= m_TotalMoves;
	}

	public void Start()
	{
	}

	public override bool Finish()
	{
		return base.Finish();
	}

	protected override void ForceFinish()
	{
		m_MovesMade = m_TotalMoves;
	}
}

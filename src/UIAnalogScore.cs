/*
 * Shows a score across a row of flip digits. When listenToScore is set, it updates from each
 * PlayerScoredEvent using the event's total points.
 */
using UnityEngine;

public class UIAnalogScore : MonoBehaviour, Listener, PlayerScoredEventListener
{
	public GameObject[] m_Numbers;

	public bool listenToScore;

	private void Start()
	{
		SetValue(0L);
		if (listenToScore)
		{
			EventController.register<PlayerScoredEvent>(this);
		}
	}

	private void OnDestroy()
	{
		if (listenToScore)
		{
			EventController.unregister<PlayerScoredEvent>(this);
		}
	}

	public void SetValue(long value)
	{
		// The sign is dropped, so only the magnitude is shown.
		long absValue = ((value >= 0) ? value : (-value));
		string text = absValue.ToString();
		int slot = 0;
		// Slots are filled from the least significant digit upward, and missing digits become 0.
		// With 407 and five slots, the slots get 7, 0, 4, 0, 0. Digits beyond the slot count are
		// not shown.
		for (int digitIndex = text.Length - 1; slot < m_Numbers.Length; slot++, digitIndex--)
		{
			int digit = 0;
			if (digitIndex >= 0)
			{
				digit = int.Parse(text[digitIndex].ToString());
			}
			m_Numbers[slot].GetComponent<UIAnalogNumber>().SetValue(digit);
		}
	}

	public void onPlayerScored(PlayerScoredEvent e)
	{
		SetValue(e.TotalPoints);
	}
}

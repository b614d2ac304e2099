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
		// The sign is dropped. Digits fill from the right, so m_Numbers[0] is the ones digit.
		// Unused slots show 0 and extra digits are lost: 1234 with three slots shows 234.
		long num = ((value >= 0) ? value : (-value));
		string text = num.ToString();
		int num2 = 0;
		for (int num3 = text.Length - 1; num2 < m_Numbers.Length; num2++, num3--)
		{
			int result = 0;
			if (num3 >= 0)
			{
				string s = text[num3].ToString();
				result = int.Parse(s);
			}
			UIAnalogNumber component = m_Numbers[num2].GetComponent<UIAnalogNumber>();
			component.SetValue(result);
		}
	}

	public void onPlayerScored(PlayerScoredEvent e)
	{
		SetValue(e.TotalPoints);
	}
}

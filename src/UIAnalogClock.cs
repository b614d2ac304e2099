using UnityEngine;

public class UIAnalogClock : MonoBehaviour, Listener, GameTimeUpdatedEventListener
{
	public GameObject m_Seconds0;

	public GameObject m_Seconds10;

	public GameObject m_Colon;

	public GameObject m_Minutes0;

	public GameObject m_Minutes10;

	private void Start()
	{
		// The colon shows value 10 of its digit set, set without a flip.
		UIAnalogNumber component = m_Colon.GetComponent<UIAnalogNumber>();
		component.SetValueNoAnimation(10);
		SetTimeByDigits(0, 0, 0, 0);
		EventController.register<GameTimeUpdatedEvent>(this);
	}

	public void onGameTimeUpdated(GameTimeUpdatedEvent e)
	{
		SetTime(e.timeElapsed);
	}

	public void SetTime(float time)
	{
		// In MoveLimited the value is scaled by 60 before the split, so it is shown as minutes and
		// seconds.
		if (MainGameScreen.currentLevel.gameMode == GameModes.MoveLimited)
		{
			time *= 60f;
		}
		// For 125.7 the whole value is 125, giving seconds 5 (digits 0 and 5) and minutes 2
		// (digits 0 and 2). Only the last two minute digits are shown, so 100 minutes reads 00.
		int num = (int)time % 60;
		char[] array = num.ToString().ToCharArray();
		int result = 0;
		int result2 = 0;
		if (array.Length > 1)
		{
			result2 = int.Parse(array[array.Length - 2].ToString());
			result = int.Parse(array[array.Length - 1].ToString());
		}
		else
		{
			result = int.Parse(array[0].ToString());
		}
		num = (int)time / 60;
		char[] array2 = num.ToString().ToCharArray();
		int result3 = 0;
		int result4 = 0;
		if (array2.Length > 1)
		{
			result4 = int.Parse(array2[array2.Length - 2].ToString());
			result3 = int.Parse(array2[array2.Length - 1].ToString());
		}
		else
		{
			result3 = int.Parse(array2[0].ToString());
		}
		SetTimeByDigits(result4, result3, result2, result);
	}

	/// <summary>
	/// The arguments run from the left: tens of minutes first and ones of seconds last.
	/// </summary>
	private void SetTimeByDigits(int minutes10, int minutes0, int seconds10, int seconds0)
	{
		UIAnalogNumber component = m_Seconds0.GetComponent<UIAnalogNumber>();
		component.SetValue(seconds0);
		UIAnalogNumber component2 = m_Seconds10.GetComponent<UIAnalogNumber>();
		component2.SetValue(seconds10);
		UIAnalogNumber component3 = m_Minutes0.GetComponent<UIAnalogNumber>();
		component3.SetValue(minutes0);
		UIAnalogNumber component4 = m_Minutes10.GetComponent<UIAnalogNumber>();
		component4.SetValue(minutes10);
	}

	private void OnDestroy()
	{
		// Unregistering stops events from reaching a destroyed clock.
		EventController.unregisterAll(this);
	}
}

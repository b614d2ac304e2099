/*
 * Shows a time as four flip digits, MM:SS, and follows game time through GameTimeUpdatedEvent.
 * SetTime splits the value into tens and units of minutes and seconds, then hands each digit to
 * its UIAnalogNumber. Each digit animates its own change on a later frame.
 */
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
		m_Colon.GetComponent<UIAnalogNumber>().SetValueNoAnimation(10);
		SetTimeByDigits(0, 0, 0, 0);
		// This listener is removed in OnDestroy with unregisterAll.
		EventController.register<GameTimeUpdatedEvent>(this);
	}

	public void onGameTimeUpdated(GameTimeUpdatedEvent e)
	{
		SetTime(e.timeElapsed);
	}

	public void SetTime(float time)
	{
		if (MainGameScreen.currentLevel.gameMode == GameModes.MoveLimited)
		{
			// In move-limited mode the value is scaled by 60 before it is split. For example, 2.5
			// becomes 150 and is shown as 02:30.
			time *= 60f;
		}
		// The value is truncated to whole seconds. For example, 754.9 gives 754, which is 34
		// seconds and 12 minutes, shown as 1, 2, 3, 4.
		int seconds = (int)time % 60;
		char[] secondDigits = seconds.ToString().ToCharArray();
		int seconds0 = 0;
		int seconds10 = 0;
		if (secondDigits.Length > 1)
		{
			seconds10 = int.Parse(secondDigits[secondDigits.Length - 2].ToString());
			seconds0 = int.Parse(secondDigits[secondDigits.Length - 1].ToString());
		}
		else
		{
			seconds0 = int.Parse(secondDigits[0].ToString());
		}
		int minutes = (int)time / 60;
		char[] minuteDigits = minutes.ToString().ToCharArray();
		int minutes0 = 0;
		int minutes10 = 0;
		// Only the last two digits of the minutes are kept, so 125 minutes shows as 25.
		if (minuteDigits.Length > 1)
		{
			minutes10 = int.Parse(minuteDigits[minuteDigits.Length - 2].ToString());
			minutes0 = int.Parse(minuteDigits[minuteDigits.Length - 1].ToString());
		}
		else
		{
			minutes0 = int.Parse(minuteDigits[0].ToString());
		}
		SetTimeByDigits(minutes10, minutes0, seconds10, seconds0);
	}

	private void SetTimeByDigits(int minutes10, int minutes0, int seconds10, int seconds0)
	{
		m_Seconds0.GetComponent<UIAnalogNumber>().SetValue(seconds0);
		m_Seconds10.GetComponent<UIAnalogNumber>().SetValue(seconds10);
		m_Minutes0.GetComponent<UIAnalogNumber>().SetValue(minutes0);
		m_Minutes10.GetComponent<UIAnalogNumber>().SetValue(minutes10);
	}

	private void OnDestroy()
	{
		EventController.unregisterAll(this);
	}
}

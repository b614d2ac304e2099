/*
 * Carries nothing to listeners of onMatchesCleared; the constructor takes a list of objects.
 */
using System.Collections.Generic;

public class MatchesClearedEvent : Event {
	public MatchesClearedEvent(List<object> matches) {

	}
}

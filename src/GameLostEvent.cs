/// <summary>
/// Carries one LooseCause value, fixed at construction and read-only afterwards.
/// </summary>
public class GameLostEvent : Event {

	public GameLostEvent(LooseCause looseCause) {
		this.looseCause = looseCause;
	}

	public LooseCause looseCause {
		get ;
		private set ;
	}
}

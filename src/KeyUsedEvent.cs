/// <summary>
/// Carries one integer count of keys used, fixed at construction.
/// </summary>
public class KeyUsedEvent : Event {

	public KeyUsedEvent(int numKeysUsed) {
		this.numKeysUsed = numKeysUsed;
	}
	public int numKeysUsed{
		get;
		private set;
	}
}

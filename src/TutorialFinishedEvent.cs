/// <summary>
/// Carries the UIAnimationQueue passed in, delivered through onTutorialFinished.
/// </summary>
public class TutorialFinishedEvent : Event {

	public TutorialFinishedEvent(UIAnimationQueue tutorial) {
		this.tutorial = tutorial;
	}

	public UIAnimationQueue tutorial {
		get ;
		private set; 
	}
}

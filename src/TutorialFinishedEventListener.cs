/// <summary>
/// Listener whose implementers get each TutorialFinishedEvent through onTutorialFinished.
/// </summary>
public interface TutorialFinishedEventListener : Listener
{
    void onTutorialFinished(TutorialFinishedEvent e);
}

/// <summary>
/// Fifteen tutorial and introduction kinds numbered by position; TutorialRotate2 is 0, and
/// inserting a member shifts every later value.
/// </summary>
public enum TutorialType {
	TutorialRotate2,
	TutorialRotate3,
	TutorialRotate4,
	TutorialFrenzy,
	TutorialSlidePuzzle,
	TutorialSlideRow,
	TutorialSlideColumn,
	TutorialMatchL,
	TutorialMatchT,
	TutorialMatchX,

	IntroAnimation,//RegularIntroductionAnimationNotTutorial Specifically
	GameFirstStartIntroduction,
	NewLocationUnlocked,
	TutorialHammer,
	CardCollection
}

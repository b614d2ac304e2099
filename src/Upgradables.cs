/// <summary>
/// Sixteen upgrade targets numbered by position; MatchLTX and PowerRotate come after Unknown.
/// </summary>
public enum Upgradables {
	PowerFrenzy,
	PowerRotate2,
	PowerRotate3,
	PowerRotate4,
	PowerSlideColumn,
	PowerSlideRow,
	PowerSlidePuzzle,
	PowerHammer,
	Match4,
	Match5,
	MatchL,
	MatchT,
	MatchX,
	Unknown,
	
	MatchLTX,
	
	PowerRotate
}

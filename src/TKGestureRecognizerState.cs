/// <summary>
/// Gesture recognizer states; Possible is value 0, hence the default state.
/// </summary>
public enum TKGestureRecognizerState
{
    Possible,
    Began,
    FailedOrEnded,
    RecognizedAndStillRecognizing,
    Recognized
}

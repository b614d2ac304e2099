/// <summary>
/// Direction of an AnimationQueueItem fade (see FadeExtensions.doFade).
/// </summary>
public enum FadeType
{
    FadeIn,
    FadeOut
}

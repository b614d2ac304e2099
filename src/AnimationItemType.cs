/// <summary>
/// The kind of step an AnimationQueueItem runs (see AnimationQueueItem.run).
/// </summary>
public enum AnimationItemType
{
    Animation,
    DisableGameObject,
    EnableGameObject,
    Fade,
    SetText,
    Slide,
    Wait,
    WaitForInteraction,
    HighlightArea,
    PlayAnimationQueue,
    DropDownMapBases,
    SetCanvasToOverlay,
    SetToSecondCamera,
    BeginLevel,
    ActivateFrenzyPower,
    SwitchUnlockedLocation,
    PauseGame,
    StopAnimationQueue,
    GoToMapScreen,
    StopCurrentActivePower,
    GoToItemInQueue
}

/// <summary>
/// Four unlock rules; NotUnlockable is 0, so an unset field means not unlockable.
/// </summary>
public enum UnlockConditions
{
    NotUnlockable,
    AlreadyUnlocked,
    UnlockAfterXAmountLevelsPlayed,
    UnlockAfterTotalStarCountIsX
}

/// <summary>
/// Three store effects; Nothing is value 0, so no effect is default.
/// </summary>
public enum StoreActions {
    Nothing,
    FrenzyIncreaseTimeXPercent,
    UseXPercentageLessGemsOnPowerY
}

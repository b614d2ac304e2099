/// <summary>
/// The kinds of gem on the board. NotSet (the default) stands for "no gem" and None is the same
/// value. The names are stored (SpecialGemUnlockingSystem keys its PlayerPrefs by them).
/// </summary>
public enum GemType
{
    NotSet,
    None = NotSet,
    Key,
    Type1,
    Type2,
    Type3,
    Type4,
    Type5,
    Type6,
    PowerGemMatch4Type1,
    PowerGemMatch4Type2,
    PowerGemMatch4Type3,
    PowerGemMatch4Type4,
    PowerGemMatch4Type5,
    PowerGemMatch4Type6,
    PowerGemMatch5,
    PowerGemMatchL,
    PowerGemMatchT,
    PowerGemMatchX,
    Type7,
    PowerGemMatch4Type7,
    StopWatch,
    RandomAny2,
    RandomAny3,
    RandomAny4,
    RandomAny5,
    RandomAny6,
    eOWL_GEM
}

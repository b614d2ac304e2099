/// <summary>
/// Three loss causes; TimeOut is value 0 and thus the default.
/// </summary>
public enum LooseCause {
    TimeOut,
    MovesOut,
    BrokenBoard
}

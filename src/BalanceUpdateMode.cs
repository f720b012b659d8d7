/// <summary>
/// Three balance update modes: incremental 0, full 1, and no update 2.
/// </summary>
public enum  BalanceUpdateMode
{
    INCREMENTAL,
    FULL,
    NoUpdate
}

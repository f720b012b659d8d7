/// <summary>
/// Two entry screen states, Score and Gifts, with implicit values 0 and 1.
/// </summary>
public enum EntryUIState {
	Score,
	Gifts
}

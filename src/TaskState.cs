/// <summary>
/// Task states with values 1, 2 and 4, each a separate bit.
/// </summary>
public enum TaskState {
	ACHIEVED = 1,
	NEW = 2,
	UNKNOWN = 4
}

/// <summary>
/// Base, valued 1, is the only member, so a default value of 0 matches none.
/// </summary>
public enum PoolManagerEnum {
    Base = 1
}

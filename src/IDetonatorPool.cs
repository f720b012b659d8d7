/// <summary>
/// Marks objects that a detonator returns to the pool instead of destroying.
/// </summary>
public interface IDetonatorPool
{
}

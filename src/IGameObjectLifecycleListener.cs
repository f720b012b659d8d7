/// <summary>
/// Callbacks an object implements to react when it is reset, prepared or returned.
/// </summary>
public interface IGameObjectLifecycleListener
{
    void OnResetGameObject();
    void OnPrepareGameObject();
    void OnReturnGameObject();
}

using UnityEngine;

/// <summary>
/// A visual effect that removes itself eliminationDuration seconds after it is enabled: a pooled
/// effect goes back to its pool, any other is destroyed.
/// </summary>
public class GenericEffect : MonoBehaviour
{
    public float eliminationDuration = 2f;

    protected virtual void OnEnable()
    {
        CancelInvoke("Eliminate");
        Invoke("Eliminate", eliminationDuration);
    }

    private void Eliminate()
    {
        Poolable poolable = GetComponent<Poolable>();
        if (poolable == null)
        {
            Destroy(gameObject);
        }
        else if (!poolable.inPool)
        {
            poolable.ReturntoPool();
        }
    }
}

/*
 * Base for objects the user can intercept: subclasses set the alive and armed flags, and Intercept
 * raises a static event carrying the item type of the object's Poolable component.
 */
using UnityEngine;

public class Interceptable : MonoBehaviour
{
    public delegate void OnInterceptionByUser(string itemType);

    public static event OnInterceptionByUser On_InterceptionByUser;
    
    protected bool alive = false;
    protected bool armed = false;
    
    public bool IsAlive {
        get{ return alive; }
    }
    
    public bool IsArmed() {
        return armed;
    }
    
    public virtual void Intercept() 
    {       
        if (Interceptable.On_InterceptionByUser != null) {
            Interceptable.On_InterceptionByUser(gameObject.GetComponent<Poolable>().ItemType);
        }
    }
}

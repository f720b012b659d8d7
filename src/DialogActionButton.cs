/*
 * A button that runs an assigned action when clicked and is shown only while an action is set.
 */
using System;
using UnityEngine;

public class DialogActionButton : MonoBehaviour
{
    private Action action;
    public Action Action
	{
        get
        {
            return action;
        }
        set
        {
            action = value;
            // Setting null hides the button; any other action shows it.
            gameObject.SetActive(action!=null);
        }
    }

    void OnClick()
    {
        if (action != null)
            action();
    }
}

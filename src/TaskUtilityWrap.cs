using UnityEngine;
using System.Collections;

// utility wrapper for Task Item * this is a convenience class for the UI to use after getting a task item from the server

public class TaskUtilityWrap
{
    private Task theTask;

    /// <summary>
    /// Every getter delegates to this task, so with a null task every call except GetTask throws.
    /// </summary>
    public TaskUtilityWrap(Task _task)
    {
        theTask = _task;

    }

    public Task GetTask()
    {

        return theTask;
    }

    public int GetId()
    {
        return theTask.GetId();

    }
    public TaskState GetState()
    {

        return theTask.GetState();

    }

    public string GetName()
    {

        return theTask.GetName();


    }

    public string GetDescription()
    {
        return theTask.GetDescription();

    }

    public ArrayList GetTaskElements()
    {

        return theTask.GetTaskElements();
    }

    public void setState(TaskState _state)
    {
        theTask.setState(_state);


    }

    // get the names of relevant elements in game 

    public ArrayList GetRuleElements()
    {

        // Holds one entry per task element in element order, including nulls from elements that
        // name no game variable.
        ArrayList resultElements = new ArrayList();

        foreach (TaskElement element in theTask.GetTaskElements())
        {

            resultElements.Add(element.GetRelevantElements());
        }

        return resultElements;
    }

    // check if the task is relevant to the element
    public bool checkRelElement(string name)
    {

        foreach (TaskElement element in theTask.GetTaskElements())
        {

            if (element.GetRelevantElements() == name)
            {
                // This compares the element name, not getType, against the COLLECT and AVOID
                // constants.
                if (element.getName() == TaskElementTypes.COLLECT)
                    return true;
                else
                    if (element.getName() == TaskElementTypes.AVOID)
                        return true;

            }

        }

        return false;
    }

    public override string ToString()
    {
        return theTask.ToString();
    }



}

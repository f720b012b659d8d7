/*
 * Records a trail of navigation points, plus a separate current next point, for a follower to
 * replay. Reset must be called before any history method, because the list is created there.
 */
using UnityEngine;

public class Chasable : MonoBehaviour
{
	NavInfoList history;
	NavInfo nextPoint;
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void SetLastPoint(NavInfo navInfo)
	{
		history.AddPoint(navInfo);
	}
	
	public void SetNextPoint(NavInfo navInfo)
	{
		nextPoint = navInfo;
	}
	
	public NavInfo GetNextPoint()
	{
		return nextPoint;
	}
	
	public int GetPointCount()
	{
		return history.Size();
	}
	
	public NavInfo GetPoint(int index)
	{
		return history.GetPoint(index);
	}

    public void Reset()
    {
        if (null == history)
        {
            history = new NavInfoList();
        }
        else
        {
            history.Clear();
        }
    }
}

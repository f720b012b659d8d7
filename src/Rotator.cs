/*
 * Gives the object a random yaw each time it is enabled and, when randomChild is set, activates
 * one randomly chosen child, leaving a child named shadowSimple untouched.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{

    public bool randomChild = false;  

    void Start()
    {

    }

    void Update()
    {
    }

    // Called whenever this gameobject gets enabled  
    void OnEnable()
    {
        this.transform.Rotate(Vector3.up, UnityEngine.Random.Range(0f, 360f));

        if (randomChild)
        {
            bool useShadow = this.gameObject.transform.FindChild("shadowSimple") != null;

            int choiceCount = this.transform.childCount;
            if (useShadow)
            {
                choiceCount--;
            }

            // Int Range excludes the maximum, so with four children including the shadow, choice
            // is 0 to 2 and j numbers the other three.
            int choice = Mathf.FloorToInt(UnityEngine.Random.Range(0, choiceCount));
            int j = 0;
            for(int i=0; i< this.transform.childCount ;i++)
            {
                if (this.transform.GetChild(i).gameObject.name != "shadowSimple")
                {
                    this.transform.GetChild(i).gameObject.SetActive(j == choice);
                    j++;
                }
            }
        }
    }

}

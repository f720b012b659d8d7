using UnityEngine;

public class WeaponPanel : MonoBehaviour
{
    // Use this for initialization
    private void Awake()
    {
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public string GetWeapon()
    {
        // Needs a Selectable component on the same object.
        return base.GetComponent<Selectable>().GetItemName();
    }

}

using UnityEngine;

public class PowerupPanel : MonoBehaviour
{
    public UISprite statusThumbnail;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public string GetPowerup()
    {
        // Needs a Selectable component on the same object.
        return base.GetComponent<Selectable>().GetItemName();
    }
}

// Stand-in for the GameAnalytics Unity SDK (old GA API): events are written to the log instead of being sent.
using UnityEngine;

public static class GA
{
    public static readonly GA_Settings SettingsGA = new GA_Settings();

    public static class API
    {
        public static readonly GA_Design Design = new GA_Design();
        public static readonly GA_Business Business = new GA_Business();
    }
}

public class GA_Settings
{
    public string CustomArea = string.Empty;

    public void SetCustomArea(string customArea)
    {
        CustomArea = customArea;
    }
}

public class GA_Design
{
    public void NewEvent(string eventName)
    {
        Debug.Log("GA design: " + eventName + Area());
    }

    public void NewEvent(string eventName, float eventValue)
    {
        Debug.Log("GA design: " + eventName + " = " + eventValue + Area());
    }

    public void NewEvent(string eventName, Vector3 trackPosition)
    {
        Debug.Log("GA design: " + eventName + " at " + trackPosition + Area());
    }

    internal static string Area()
    {
        return GA.SettingsGA.CustomArea.Length > 0 ? " (area " + GA.SettingsGA.CustomArea + ")" : "";
    }
}

public class GA_Business
{
    public void NewEvent(string eventName, string currency, int amount)
    {
        Debug.Log("GA business: " + eventName + " " + amount + " " + currency + GA_Design.Area());
    }
}

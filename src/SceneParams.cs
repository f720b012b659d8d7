/*
 * Builds parameter tables to pass to scenes. Create returns a new Hashtable with one or two
 * key/value pairs, and BonusSceneWheelType names a key whose values are listed by
 * BonusSceneWheelTypeValues.
 */
using System.Collections;

public class SceneParams
{
    public const string BonusSceneWheelType = "BonusSceneWheelType";
    
    public enum BonusSceneWheelTypeValues
    {
        Simple,
        Gold
    }

    public static Hashtable Create(string key, object value)
    {
        Hashtable hashtable = new Hashtable();
        hashtable.Add(key, value);

        return hashtable;
    }

    public static Hashtable Create(string key1, object value1, string key2, object value2)
    {
        Hashtable hashtable = new Hashtable();
        // Hashtable.Add throws if key2 equals key1 or if either key is null.
        hashtable.Add(key1, value1);
        hashtable.Add(key2, value2);

        return hashtable;
    }
}

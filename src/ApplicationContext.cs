using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Session key-value store. Keys match by their own Equals and GetHashCode, and a null key throws.
/// </summary>
public class ApplicationContext {

    private IDictionary<object,object> variables = new Dictionary<object,object>();

    public void SetVariable(object key, object value) {
        // Overwrites any value already stored under key.
        variables[key] = value;
    }

    public object GetVariable(object key) {
        object retVal = null;
        // A missing key returns null, the same as a stored null. Use ContainsVariable to tell them
        // apart.
        variables.TryGetValue(key, out retVal);
        return retVal;
    }

    // can be used to check if the variable was just set after level end and prevent an incorrect trigger
    public bool ContainsVariable(object key) {
        return variables.ContainsKey(key);
    }

    /// <summary>
    /// Read-once: the value is removed, so a later read returns null.
    /// </summary>
    public object GetAndClearVariable(object key) {
        object retVal = null;
        if(variables.TryGetValue(key, out retVal)) {
            variables.Remove(key);
        }
        return retVal;
    }

    public void RemoveVariable(object key) {
        variables.Remove(key);
    }
}

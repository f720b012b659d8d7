/*
 * Wraps a Hashtable of named values with typed getters. The table comes from Init or is created by
 * the first SetAttribute. The getters without a default index the table unchecked, so they throw
 * when no table exists, and the value-type casts also throw on a missing key. The overloads with a
 * default return it when the table or the key is absent.
 */
using UnityEngine;
using System.Collections;

public class ObjectAttributes {
    private Hashtable attributes;

    public ObjectAttributes() {
    }
    
    public void Init( Hashtable attributes ) {
        // Stores the caller's table reference, so later SetAttribute calls add to that same table.
        this.attributes = attributes;
    }

    public void SetAttribute( string name, System.Object value ) {
        if( attributes == null ) {
            attributes = new Hashtable();
        }
        // Hashtable.Add throws on a duplicate key, so each name can be set only once.
        attributes.Add( name, value );
    }

    public bool HasAttribute( string name ) {
        return attributes != null && attributes.ContainsKey( name );
    }

    public string GetStringAttribute( string name ) {
        return (string)attributes[name];
    }

    public int GetIntAttribute( string name ) {
        return (int)attributes[name];
    }

    public System.Object GetAttribute( string name ) {
        return attributes[name];
    }

    public float GetFloatAttribute( string name ) {
        // Unboxing needs the exact stored type, so a value stored as an int makes this float cast
        // throw.
        return (float)attributes[name];
    }

    public bool GetBoolAttribute( string name ) {
        return (bool)attributes[name];
    }

    public string GetStringAttribute( string name, string defaultValue ) {
        return attributes != null && attributes.ContainsKey( name ) ? (string)attributes[name]  : defaultValue;
    }

    public int GetIntAttribute( string name, int defaultValue ) {
        return attributes != null && attributes.ContainsKey( name ) ? (int)attributes[name]  : defaultValue;
    }

    public System.Object GetAttribute( string name, object defaultValue ) {
        return attributes != null && attributes.ContainsKey( name ) ? attributes[name]  : defaultValue;
    }

    public float GetFloatAttribute( string name, float defaultValue ) {
        return attributes != null && attributes.ContainsKey( name ) ? (float)attributes[name]  : defaultValue;
    }

    public bool GetBoolAttribute( string name, bool defaultValue ) {
        return attributes != null && attributes.ContainsKey( name ) ? (bool)attributes[name]  : defaultValue;
    }

	
}

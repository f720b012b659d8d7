/*
 * Holds an integer x, y pair with value equality, so two instances with the same coordinates match
 * as dictionary keys.
 */
using UnityEngine;

public class GameObjectLocation {

    public int x;
    public int y;
    
    public GameObjectLocation( int _x, int _y ) {
        x = _x;
        y = _y;
    }
    
    /// <summary>
    /// x = 3, y = 7 hashes to 30007. Equal locations always hash alike, but a y of 10000 or more
    /// can collide with a larger x.
    /// </summary>
    public override int GetHashCode() {
        return x * 10000 + y; //enough room for small values of x and y (<100)
    }
    
    public override bool Equals(object obj) {
        GameObjectLocation other = obj as GameObjectLocation;
        if (other != null && this.x == other.x && this.y == other.y) {
            return true;
        } else {
            return false;
        }
    }
    
    public override string ToString() {
        string s = x + "," + y;
        return s;
    }
}

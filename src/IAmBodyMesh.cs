/*
 * Component with no members that marks its object as a body mesh.
 */
using UnityEngine;

public class IAmBodyMesh : MonoBehaviour {
}

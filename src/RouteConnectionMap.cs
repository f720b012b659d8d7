/*
 * Dictionary subclass mapping each point to its collection of outgoing connections.
 */
using UnityEngine;
using System.Collections.Generic;

public class RouteConnectionMap : Dictionary<Vector3, ICollection<RouteConnection>> {
}

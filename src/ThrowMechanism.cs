/// <summary>
/// PhysicsThrowMechanism is 0 and is the default.
/// </summary>
public enum ThrowMechanism {
	PhysicsThrowMechanism,		//pn this throw mechanism we have collection
	CalculatedThrowMechanism	//on this throw mechanism we don't have collision because they are targeted via an algorithm that will take them away at the last moment
}

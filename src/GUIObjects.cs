/*
 * Singleton holding a reference to the shared message dialog.
 */
using System;
using Random = UnityEngine.Random;
using UnityEngine;

public class GUIObjects : TASingleton<GUIObjects>
{
	public MessageDialog messageDialog;
}

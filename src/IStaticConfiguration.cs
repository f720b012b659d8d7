/*
 * One method that returns the configuration as an untyped Hashtable of keys and values.
 */
using UnityEngine;
using System.Collections;

public interface IStaticConfiguration
{
	Hashtable GetConfiguration();
}

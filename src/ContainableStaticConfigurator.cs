/*
 * Wraps a caller-supplied Hashtable and returns that same table reference from GetConfiguration,
 * without copying it.
 */
using System.Collections;
using UnityEngine;

public class ContainableStaticConfigurator : IStaticConfiguration {

    protected Hashtable collectables;
	public ContainableStaticConfigurator( Hashtable inp ) {
		collectables = inp;
	}

    public Hashtable GetConfiguration() {
        return collectables;
    }
}

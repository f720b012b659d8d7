/*
 * Task element that tolerates a limited number of hits from one named prefab: numeric events for
 * that prefab are summed into a running total, and a breach is reported once the total passes the
 * rule; 'met' checks always pass and progress is fixed at 1.
 */
using System;
using UnityEngine;

public class GameSegSingleNumAvdElemTask : NumericTaskElement
{
	private String prefabname;
	private int loggedState;
	
	public GameSegSingleNumAvdElemTask(
		String name, 
		int fulfillmentRule, 
		String type, 
		String _prefabname) :
	base(
		name, 
		type, 
		fulfillmentRule) {
		prefabname = _prefabname;
		loggedState = 0;
	}
	
	public String GetPrefabname() {
		return prefabname;
	}
	
	public override String ToString() {
		String r =  "GameSegSingleNumAvdElemTask element. ";
		r += "Task Element --  Type: " + type + " Name: " + name + "\n";
		r += " Fulfillment State: " + fulfillmentRule + " Prefab: " + prefabname + "\n";
		return r;
	}

	protected override bool checkNumericRuleMet(int check, String element) {
		return true;
	}

	protected override bool checkBoolRuleMet(bool check, String element) {
		return true;
	}
	
	protected override bool checkNumericRuleBreached(int check, String element=null) { 
		if (element == prefabname) {
			// The total keeps growing across calls and is not reset here; with a rule of 2, checks
			// of 1 and 1 give 2 (no breach), and a further 1 gives 3, which breaches.
			loggedState = loggedState + check;
			if (fulfillmentRule < loggedState) { return true; }
			else                               { return false;}
		}
		return false;
	}
	
	public override String GetRelevantElements() {
		return prefabname;
	}
	
	/// <summary>
	/// Collect is always set to 1.0
	/// For Avoids it may be higher
	/// </summary>
	public override float GetProgressRate() {
		return 1f;
	}
	
	public override Boolean Progressable() {
		return false;
	}
}

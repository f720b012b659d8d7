/*
 * Task element for collecting one named prefab: it is satisfied when a bool event for that prefab
 * carries the value the rule asks for, it never reports a breach, and it marks itself as
 * progressable.
 */
using System;

public class GameSegSingleBoolColElemTask : BoolTaskElement
{
	private String prefabname;
	
	public GameSegSingleBoolColElemTask(String name, bool fulfillmentRule, String type, String _prefabname) :
	base(name, type, fulfillmentRule) {
		prefabname = _prefabname;
	}
	
	public String GetPrefabname() {
		return prefabname;
	}
	
	public override String ToString() {
		String r =  "GameSegSingleBoolColElemTask element. ";
		r += "Task Element --  Type: " + type + " Name: " + name + "\n";
		r += " Fulfillment State: " + fulfillmentRule + " Prefab: " + prefabname + "\n";
		return r;
	}
	
	protected override bool checkBoolRuleBreached(bool check, String element=null) {
		return false;
	}

	protected override bool checkBoolRuleMet(bool check, String element) {
		if (element == prefabname && fulfillmentRule == check) {
			// Records the match so the inherited progress rate reads 1 when the rule is true.
			laststate = true;
			return true;
		}else{
			return false;
		}
	}
	
	public override String GetRelevantElements() {
		return prefabname;
	}
	
	public override Boolean Progressable() {
		return true;
	}
}

/*
 * Task element for avoiding one named prefab: a bool event for that prefab counts as a breach when
 * its value equals the stored rule, while the bool and integer 'met' checks pass unconditionally
 * and progress stays fixed at 1.
 */
using System;

public class GameSegSingleBoolAvdElemTask : BoolTaskElement
{
	private String prefabname;
	
	public GameSegSingleBoolAvdElemTask(String name, bool fulfillmentRule, String type, String _prefabname) :
	base(name, type, fulfillmentRule) {
		prefabname = _prefabname;
	}
	
	public String GetPrefabname() {
		return prefabname;
	}
	
	public override String ToString() {
		String r =  "GameSegSingleBoolAvdElemTask element. ";
		r += "Task Element --  Type: " + type + " Name: " + name + "\n";
		r += " Fulfillment State: " + fulfillmentRule + " Prefab: " + prefabname + "\n";
		return r;
	}
	
	protected override bool checkBoolRuleBreached(bool check, String element=null) {
		// Both the element name and the value must match; events naming any other element never
		// breach.
		if (element == prefabname && fulfillmentRule == check) {
			return true;
		}else{
			return false;
		}	
	}

	protected override bool checkBoolRuleMet(bool check, String element) {
		return true;
	}
	
	protected override bool checkNumericRuleMet(int check, String element) {
		return true;
	}
	
	public override String GetRelevantElements() {
		return prefabname;
	}
	
	/// <summary>
	/// Collect is always set to 1.0
	/// For Avoids it may be higher
	/// </summary>
	/// <returns>The progress rate.</returns>
	public override float GetProgressRate() {
		return 1f;
	}
	
	public override Boolean Progressable() {
		return false;
	}
}

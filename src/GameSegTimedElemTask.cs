/*
 * Task element bound to the game timer rather than to a prefab: a float check breaches once it
 * goes past the stored integer limit, the integer and bool checks either pass or never breach, and
 * its relevant element is the fixed name TIME.
 */
using System;

public class GameSegTimedElemTask : TaskElement
{
	private int fulfillmentRule;
	
	public GameSegTimedElemTask(
		String name, 
		String type, 
		int fulfillmentRule) : base(name, type) {
		this.fulfillmentRule = fulfillmentRule;
	}
	
	public override String ToString() {
		String r = "GameSegTimedElemTask element. ";
		r += "Task Element --  Type: " + type + " Name: " + name + "\n";
		r += " Fulfillment State: " + fulfillmentRule;
		return r;
	}
	
	// check = game timer .. 60, hench off of timer
	protected override bool checkNumericFRuleBreached(float check, String element=null) {
		// Strictly greater: with a limit of 60, a check of 60.0 is not a breach and 60.5 is.
		if (check > fulfillmentRule) return true;
		else	                     return false;
	}
	
	public override String GetRelevantElements() {
		return "TIME";
	}
	
	protected override bool checkBoolRuleMet(bool check, String element) {
		return true;
	}
	
	protected override bool checkNumericRuleMet(int check, String element) {
		return true;
	}
	
	protected override bool checkNumericRuleBreached(int check, String element=null) {
		return false;
	}
	
	protected override bool checkBoolRuleBreached(bool check, String element=null) {
		return false;
	}

	public override Boolean Progressable() {
		return false;
	}
	
	public int GetFulfillmentRule() {
		return fulfillmentRule;
	}
}

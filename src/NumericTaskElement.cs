/*
 * Base for task elements measured by an integer target: it keeps the target and the last recorded
 * count, answers every bool and float check with false, and reports progress as the count divided
 * by the target.
 */
using System;
using UnityEngine;

public class NumericTaskElement : TaskElement
{
	protected int fulfillmentRule;
	protected int laststate;
	
	public NumericTaskElement(String name, String type, int fulfillmentRule) : base(name, type) {
		this.fulfillmentRule = fulfillmentRule;
		laststate = 0;
	}
	
	public int getFulfillmentRule() {
		return fulfillmentRule;
	}
	
	protected override bool checkBoolRuleMet(bool check, String element) {
		return false;
	}
	
	protected override bool checkNumericRuleBreached(int check, String element=null) {
		return false;
	}
	
	protected override bool checkBoolRuleBreached(bool check, String element=null) {
		return false;
	}
	
	protected override bool checkNumericFRuleBreached(float check, String element=null) {
		return false;
	}
	
	protected override bool checkNumericFRuleMet(float check, String element) {
		return false;
	}
	
	public override float GetProgressRate() {
		// A target of 5 with a count of 2 gives 0.4; the count stays 0 until a subclass records
		// one.
		float r = (float)laststate / (float)fulfillmentRule;
		return r;
	}
	
	public override Boolean Progressable() {
		return false;
	}
}

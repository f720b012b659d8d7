/*
 * Base for task elements whose goal is a single true/false outcome: it stores the required value
 * and the last seen one, answers every numeric and float check with false, and reports progress as
 * all or nothing.
 */
using System;
using UnityEngine;

public class BoolTaskElement : TaskElement
{
	protected Boolean fulfillmentRule;
	protected bool laststate;
	
	public BoolTaskElement(String name, String type, bool fulfillmentRule) : base(name, type) {
		this.fulfillmentRule = fulfillmentRule;
		// Starting from the opposite of the rule makes the progress rate read 0 until a subclass
		// records a matching state.
		laststate = !fulfillmentRule;
	}
	
	public bool getFulfillmentRule() {
		return fulfillmentRule;
	}
	
	protected override bool checkNumericRuleMet(int check, String element) {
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
		// if in fulfillment state - 1 else 0
		if (laststate == fulfillmentRule)
			return 1.0f;
		else return 0f;
	}

	public override Boolean Progressable() {
		return false;
	}
}

using System;

public class GameSegSingleNumColElemTask : NumericTaskElement
{
	private String prefabname;
	
	public GameSegSingleNumColElemTask(String name, int fulfillmentRule, String type, String _prefabname) :
	base(name, type, fulfillmentRule) {
		prefabname = _prefabname;
	}
	
	public String GetPrefabname() {
		return prefabname;
	}
	
	public override String ToString() {
		String r =  "GameSegSingleNumColElemTask element. ";
		r += "Task Element --  Type: " + type + " Name: " + name + "\n";
		r += " Fulfillment State: " + fulfillmentRule + " Prefab: " + prefabname + "\n";
		return r;
	}
	/// <summary>
	/// General method for determining if we've been successful that should be overridden in subclasses
	/// </summary>
	/// <param name="check">Check.</param>
	/// <param name="element">Element.</param>
	/// <returns>True if the check is greater than or equal to fulfillmentRule, false otherwise</returns>
	protected override bool checkNumericRuleMet(int check, String element) {
		if (element == prefabname) {
			laststate = check;
			if (fulfillmentRule <= check) { return true; }
			else return false;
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

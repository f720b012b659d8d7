using UnityEngine;
// Task Element class, basic representation of an (atomic) aspect of a task that the player has to meet in paticular game and results in task failure if met.
// Could be - maximum speed 40 kph, do not collide more that 5 times, do not hit brick houses

public class TaskElement
{
	protected string name; //should match collectible,surpriseobj, player variable names
	protected string type;
    protected bool achieveind; //set to true the task element has to be progressed or achieved by the player

    //constructor
   public TaskElement(string name,string type)
    {
        this.name = name;
        this.type = type;
        // A new element always starts unachieved; resetAchieved restores this state so the element
        // can be checked again.
        achieveind = false;

    }

    public string getType()
    {
        return this.type;
    }

    public string getName()
    {

        return this.name;
    }

    //finished with task element
    public void setAchieved()
    {
        achieveind = true;
    }

    public void resetAchieved()
    {
        achieveind = false;

    }

    public bool isAchieved()
    {

        return this.achieveind;
    }

   

    // generic check for numeric rule is met
    public bool CheckRuleMet(int check, string element)
    {

        return checkNumericRuleMet(check, element);


    }

     // generic check for bool rule is met
    public bool CheckRuleMet(bool check, string element)
    {

        return checkBoolRuleMet(check, element);


    }

    /// <summary>
    /// The float overload goes to its own hook, checkNumericFRuleMet, so a subclass that handles
    /// only int checks never sees float checks.
    /// </summary>
    public bool CheckRuleMet(float check, string element)
    {

        return checkNumericFRuleMet(check, element);


    }

    // generic check for numeric rule is violated
    public bool CheckRuleBreached(int check, string element=null)
    {

        return checkNumericRuleBreached(check,element);


    }

    // generic check for boolean rule is violated
    public bool CheckRuleBreached(bool check, string element=null)
    {

        return checkBoolRuleBreached(check,element);


    }

    public bool CheckRuleBreached(float check, string element = null)
    {

        return checkNumericFRuleBreached(check, element);


    }

    /// <summary>
    /// Every rule check in this base class answers false, so a subclass overrides only the hooks
    /// its rule type uses; the public CheckRuleMet and CheckRuleBreached overloads pick the int,
    /// float or bool hook by argument type.
    /// </summary>
    protected virtual bool checkNumericRuleMet(int check, string element)
    {
        return false;

    }

    protected virtual bool checkNumericFRuleMet(float check, string element)
    {
        return false;
    }

   
    protected virtual bool checkBoolRuleMet(bool check, string element)
    {
        return false;

    }

    protected virtual bool checkNumericRuleBreached(int check, string element=null)
    {
        return false;

    }

    protected virtual bool checkBoolRuleBreached(bool check, string element=null)
    {
        return false;

    }

    protected virtual bool checkNumericFRuleBreached(float check, string element=null)
    {
        return false;
    }

    // return the variable in the gamesegment that is support to be modified by this this is part af the task rule,
    // e.g. maximum speed allowed / minimum number of pickups
    public virtual string GetRelevantElements()
    {
        // Null means the element is tied to no game variable, so name comparisons against it never
        // match.
        return null;

    }

    public virtual float GetProgressRate()
    {

        return 0f;
    }

    /// <summary>
    /// Only subclasses that track gradual progress return true here; the base progress rate stays
    /// zero.
    /// </summary>
    public virtual bool Progressable()
    {

        return false;
    }



    

   
}

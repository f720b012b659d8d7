/*
 * Builds a TaskElement chosen by task type and subtype, parsing fulrule as the rule's value.
 */
using UnityEngine;
using System;

/*
 * 
 * Task Generator factory class
 * 
 */



public class TaskGenerator
{

    public static TaskElement GenerateTask(string name, string taskType, string subtype, bool achievedind, string fulrule)
    {
        string elementName = name;
        string ElementType = taskType;

        // generate a collection task element
        if (ElementType == TaskElementTypes.COLLECT)
        {
          
            if (subtype == "N")
            {
                // Convert.ToInt32 throws on non-numeric text and returns 0 for null.
                int val = Convert.ToInt32(fulrule);

                return new GameSegSingleNumColElemTask(ElementType, val,subtype, elementName);
            }
            else if  (subtype == "B")
            {
                // Convert.ToBoolean accepts "true" or "false" in any case and throws on other
                // text.
                bool val=Convert.ToBoolean(fulrule);

                return new GameSegSingleBoolColElemTask(ElementType, val, subtype, elementName);

            }

        }
        // generate an avoid task element
        else if (ElementType == TaskElementTypes.AVOID)
        {
            // TIME is tested before the subtype, so it always yields a timed task with an integer
            // limit.
            if (elementName == "TIME")
            {
                int val=Convert.ToInt32(fulrule);

                return new GameSegTimedElemTask(ElementType,subtype, val);
   
            }

            else if (subtype == "N")
            {
                int val = Convert.ToInt32(fulrule);
                return new GameSegSingleNumAvdElemTask(ElementType, val, subtype, elementName);
            }
            else if (subtype == "B")
               
            {
                bool val = Convert.ToBoolean(fulrule);
                return new GameSegSingleBoolAvdElemTask(ElementType, val, subtype, elementName);

            }
            
          

        }
        // Any other type, or a subtype other than N or B, yields null.
        return null;
    }

 
}

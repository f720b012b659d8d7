/*
 * Shared string constants naming the two task element kinds: collect and avoid.
 */
using System;

public class TaskElementTypes
{
	public TaskElementTypes ()
	{
	}
	
	public static String COLLECT = "COLLECT";
	public static String AVOID = "AVOID";
}

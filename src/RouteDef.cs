/*
 * Holds a route's name, type, latitude/longitude and list of stages, and formats them as one " #
 * "-separated line. Stages are looked up by a 1-based level.
 */
using System;
using System.Collections.Generic;

public class RouteDef : NavRoute
{
	public RouteEnum Type;
	public string Name;
	public double Lon;
	public double Lat;
    public List<RouteStage> stages;

    public RouteDef()
    {
        stages = new List<RouteStage>();
    }

	public override string ToString ()
	{
		string s = "[RouteDef]";
		s = s + " # " + this.Name + " # " + this.Lat + " # " + this.Lon + " # " + this.Type.ToString();
        if (this.stages != null)
        {
            foreach (RouteStage stage in this.stages)
            {
                s = s + " # " + stage.ToString();
            }
        }
		return s;
	}
    public RouteStage GetStageByLevel(int level)
    {
        // Level 1 maps to index 0. Level 0, or a level above the stage count, throws
        // ArgumentOutOfRangeException.
        return stages[level - 1];
    }
}

/*
 * Turns a leaderboard XML string into a Leaderboard. Parse walks the root's children, and
 * ReadLeaders reads each one as a board whose scoreType decides which list it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
public class LeaderboardParser
{
	private string xml;
	
	public LeaderboardParser(string xml) {
		this.xml = xml;
	}
	
	public Leaderboard Parse() {
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		XmlElement root = doc.DocumentElement;
        // Each child of the root is handled as one board section and must be an element with a
        // scoreType child.
        IEnumerator e = root.ChildNodes.GetEnumerator();
        Leaderboard lb = new Leaderboard();

        while (e.MoveNext())
        {
            ReadLeaders(e.Current as XmlElement, lb);
        }
		return lb;
	}
	
	

    private void ReadLeaders(XmlElement leadersElement, Leaderboard leaderboard)
    {
        IList<Leader> leaders = new List<Leader>();
		
        // A missing scoreType or leader field gives null here and then a NullReferenceException;
        // score and rank must be Int32 text.
        String leaderBoardType = leadersElement.SelectSingleNode("scoreType").InnerText;
        XmlNodeList nodeList = leadersElement.SelectNodes("leader");
        foreach (XmlNode node in nodeList)
        {
			 Leader leader = new Leader();
            leader.username = node["username"].InnerText;
            leader.score = Int32.Parse(node["score"].InnerText);
            leader.rank = Int32.Parse(node["rank"].InnerText);
            // The signed-in user's row shows the profile display name; userDisplayName is read
            // only for other users.
            leader.playerName = (leader.username == TASingleton<GameSettings>.Instance.UserId) ?TASingleton<ProfileManager>.Instance.GetDisplayName():node["userDisplayName"].InnerText;
            leaders.Add(leader);
		}

        // Unknown score types are dropped, and a later section with the same type replaces the
        // earlier list.
        switch (leaderBoardType)
        {
            case "SCORE":
                leaderboard.ScoreLeaders = leaders;
                break;
            case "DISTANCE":
                leaderboard.DistanceLeaders = leaders;
                break;
            case "ENEMIES_KILLED":
                leaderboard.EnemyLeaders = leaders;
                break;
        }
    }

}

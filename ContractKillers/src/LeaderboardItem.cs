/*
 * One leaderboard row that is filled from an XNA GamerServices leaderboard entry or written back
 * through a leaderboard writer, carrying a rating and a Score column.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;

public class LeaderboardItem
{
	public int Rank;
	public long Rating;
	public int Score;
	public string GamerTag;
	public LeaderboardIdentity LeaderboardId;

	public LeaderboardItem(LeaderboardIdentity id)
	{
		LeaderboardId = id;
	}

	/// <summary>
	/// The given rating is stored as both Rating and Score.
	/// </summary>
	public LeaderboardItem(LeaderboardIdentity id, int rating)
	{
		LeaderboardId = id;
		Rating = rating;
		Score = rating;
	}

	internal LeaderboardItem(LeaderboardEntry entry)
	{
		ReadEntry(entry);
	}

	internal void ReadEntry(LeaderboardEntry entry)
	{
		GamerTag = entry.Gamer.Gamertag;
		Rating = entry.Rating; 
		Score = entry.Columns.GetValueInt32("Score");
	}

	internal void WriteEntry(LeaderboardWriter writer)
	{
		LeaderboardEntry e = writer.GetLeaderboard(LeaderboardId);
		e.Rating = Rating;
		e.Columns.SetValue("Score", Score);
		// Each write stamps the entry with the current local time.
		e.Columns.SetValue("TimeStamp", DateTime.Now);
	}
}

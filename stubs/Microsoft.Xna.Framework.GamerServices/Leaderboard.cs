// Stands in for XNA's Microsoft.Xna.Framework.GamerServices leaderboards: with no Xbox LIVE here, a read ends in failure.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum LeaderboardKey
    {
        BestScoreLifeTime,
    }

    public struct LeaderboardIdentity
    {
        public LeaderboardKey Key { get; private set; }
        public int GameMode { get; private set; }

        public static LeaderboardIdentity Create(LeaderboardKey key, int gameMode)
        {
            return new LeaderboardIdentity { Key = key, GameMode = gameMode };
        }
    }

    public sealed class LeaderboardReader
    {
        LeaderboardReader()
        {
        }

        public ReadOnlyCollection<LeaderboardEntry> Entries { get; private set; }

        // The read finishes at once; EndRead then throws, as no board can be reached.
        public static IAsyncResult BeginRead(LeaderboardIdentity leaderboardId, Gamer pivotGamer, int pageSize, AsyncCallback callback, object state)
        {
            return GuideAsyncResult.Complete(callback, state);
        }

        public static LeaderboardReader EndRead(IAsyncResult result)
        {
            throw GuideAsyncResult.NoLive();
        }
    }

    public sealed class LeaderboardWriter
    {
        LeaderboardWriter()
        {
        }

        public LeaderboardEntry GetLeaderboard(LeaderboardIdentity leaderboardId)
        {
            throw GuideAsyncResult.NoLive();
        }
    }

    public sealed class LeaderboardEntry
    {
        LeaderboardEntry()
        {
        }

        public Gamer Gamer { get; private set; }
        public long Rating { get; set; }
        public PropertyDictionary Columns { get; } = new PropertyDictionary();
    }

    // The named columns of a leaderboard entry.
    public sealed class PropertyDictionary
    {
        Dictionary<string, object> values = new Dictionary<string, object>();

        public int GetValueInt32(string key)
        {
            return (int)values[key];
        }

        public void SetValue(string key, int value)
        {
            values[key] = value;
        }

        public void SetValue(string key, DateTime value)
        {
            values[key] = value;
        }
    }
}

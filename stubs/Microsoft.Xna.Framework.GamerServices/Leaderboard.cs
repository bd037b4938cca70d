// Stands in for XNA's Microsoft.Xna.Framework.GamerServices leaderboards: the entries written in this process are kept,
// one per gamer and board, and a read returns a board's entries, highest rating first.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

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
        // Every board's entries, each entry the last one its gamer wrote.
        internal static readonly Dictionary<LeaderboardIdentity, List<LeaderboardEntry>> Boards = new Dictionary<LeaderboardIdentity, List<LeaderboardEntry>>();

        LeaderboardReader()
        {
        }

        public ReadOnlyCollection<LeaderboardEntry> Entries { get; private set; }

        /// <summary>
        /// Unlike XNA, which reads from LIVE asynchronously the page of the board around
        /// pivotGamer, this stub ignores pivotGamer and builds the reader at once from the pageSize
        /// highest ratings; a board nobody wrote gives no entries.
        /// </summary>
        public static IAsyncResult BeginRead(LeaderboardIdentity leaderboardId, Gamer pivotGamer, int pageSize, AsyncCallback callback, object state)
        {
            List<LeaderboardEntry> board;
            lock (Boards)
            {
                Boards.TryGetValue(leaderboardId, out board);
                board = board == null ? new List<LeaderboardEntry>() : board.OrderByDescending(e => e.Rating).Take(pageSize).ToList();
            }
            return GuideAsyncResult.Complete(callback, state, new LeaderboardReader { Entries = board.AsReadOnly() });
        }

        public static LeaderboardReader EndRead(IAsyncResult result)
        {
            return (LeaderboardReader)((GuideAsyncResult)result).Result;
        }
    }

    public sealed class LeaderboardWriter
    {
        readonly Gamer gamer;

        internal LeaderboardWriter(Gamer gamer)
        {
            this.gamer = gamer;
        }

        // A fresh entry of this gamer that replaces the one it had on the board.
        public LeaderboardEntry GetLeaderboard(LeaderboardIdentity leaderboardId)
        {
            LeaderboardEntry entry = new LeaderboardEntry(gamer);
            lock (LeaderboardReader.Boards)
            {
                List<LeaderboardEntry> board;
                if (!LeaderboardReader.Boards.TryGetValue(leaderboardId, out board))
                    LeaderboardReader.Boards[leaderboardId] = board = new List<LeaderboardEntry>();
                board.RemoveAll(e => e.Gamer == gamer);
                board.Add(entry);
            }
            return entry;
        }
    }

    public sealed class LeaderboardEntry
    {
        internal LeaderboardEntry(Gamer gamer)
        {
            Gamer = gamer;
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

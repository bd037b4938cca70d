// Stands in for XNA's Microsoft.Xna.Framework.GamerServices achievements: LIVE returns the achievements awarded to the
// signed-in gamer. It holds no title data, so an achievement's name and texts are its key, and it has no picture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class Achievement
    {
        internal Achievement(string key, bool earned)
        {
            Key = Name = Description = HowToEarn = key;
            IsEarned = earned;
        }

        public string Key { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string HowToEarn { get; private set; }
        public int GamerScore { get; private set; }
        public bool IsEarned { get; private set; }

        public Stream GetPicture()
        {
            throw GuideAsyncResult.NoLive();
        }
    }

    public sealed class AchievementCollection : IEnumerable<Achievement>
    {
        List<Achievement> achievements;

        internal AchievementCollection(IEnumerable<string> earnedKeys)
        {
            achievements = earnedKeys.Select(k => new Achievement(k, true)).ToList();
        }

        // A key of the title that has not been awarded is not earned.
        public Achievement this[string key]
        {
            get { return achievements.Find(a => a.Key == key) ?? new Achievement(key, false); }
        }

        public IEnumerator<Achievement> GetEnumerator()
        {
            return achievements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

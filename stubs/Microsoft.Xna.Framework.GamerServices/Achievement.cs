// Stands in for XNA's Microsoft.Xna.Framework.GamerServices achievements: with nobody signed in, the service never returns any.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class Achievement
    {
        Achievement()
        {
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
        List<Achievement> achievements = new List<Achievement>();

        AchievementCollection()
        {
        }

        public Achievement this[string key]
        {
            get { return achievements.Find(a => a.Key == key); }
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

/*
 * Shows a countdown as zero-padded hours:minutes:seconds. Each frame it takes the limit m_time
 * minus the elapsed seconds from the challenge manager, clamps the result at zero, and rebuilds
 * the text only when that whole-second value changes.
 */
using System;

public class CChallengeTimerWindow : TextWindow
    {
        private uint m_time;
        /// <summary>
        /// Starts at uint.MaxValue, so the first nonzero tick never matches it and always sets the
        /// text.
        /// </summary>
        private uint m_lastTimeLeft;

        public CChallengeTimerWindow(uint time, CFont font)
            : base(font)
        {
            m_time = time;
            m_lastTimeLeft = uint.MaxValue;
        }

        public void Reset(uint time)
        {
            m_time = time;
        }

        public override void Update()
        {
            int curTime = (int)App.ChallengeManager().GetTimeSec();
            if (curTime == 0)
            {
                return;
            }

            int timeLeftSec = (int)m_time - curTime;
            if (timeLeftSec < 0)
            {
                timeLeftSec = 0;
            }

            if (timeLeftSec == m_lastTimeLeft)
            {
                return;
            }

            m_lastTimeLeft = (uint)timeLeftSec;

            // Example: 3725 seconds left gives 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
            // Hours are not wrapped, so 360000 seconds shows as 100:00:00.
            int seconds = timeLeftSec % 60;
            int minutes = (timeLeftSec / 60) % 60;
            int hours = timeLeftSec / 3600;

            SetText(String.Format("{0}:{1}:{2}", hours.ToString("00"), minutes.ToString("00"), seconds.ToString("00")));

            base.Update();
        }
    }

// Stands in for XNA's Microsoft.Xna.Framework.GamerServices.Guide: no system UI exists here, and the game holds no paid licence.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Alert,
    }

    public static class Guide
    {
        // No overlay is ever shown.
        public static bool IsVisible
        {
            get { return false; }
        }

        // No store licence exists here, so the game runs as the unpaid trial; a test may set false to simulate a bought game.
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        // No box can be shown: the call finishes at once with no button pressed, and the callback runs on the game's thread.
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return GuideAsyncResult.Complete(callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return null;
        }
    }

    // A request of gamer services that has finished; its callback is queued to the game's thread.
    internal sealed class GuideAsyncResult : IAsyncResult
    {
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get { return true; } }

        // What the matching End call returns.
        internal object Result { get; private set; }

        internal static IAsyncResult Complete(AsyncCallback callback, object state, object value = null)
        {
            GuideAsyncResult result = new GuideAsyncResult { AsyncState = state, Result = value };
            if (callback != null)
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(result));
            return result;
        }

        // What a call throws that LIVE cannot answer here (other gamers, pictures).
        internal static Exception NoLive()
        {
            return new InvalidOperationException("Xbox LIVE cannot answer this here.");
        }
    }
}

// Stands in for Microsoft.Phone.Shell.PhoneApplicationService (app lifetime events and the state kept across deactivation).
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public enum StartupMode
    {
        Launch,
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; } = new PhoneApplicationService();

        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        // A desktop process is always a fresh launch, never a return from the background.
        public StartupMode StartupMode { get { return StartupMode.Launch; } }

        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        // The phone raised these; here the game's shell raises them when it is deactivated or exits.
        public void RaiseDeactivated()
        {
            if (Deactivated != null)
                Deactivated(this, new DeactivatedEventArgs());
        }

        public void RaiseClosing()
        {
            if (Closing != null)
                Closing(this, new ClosingEventArgs());
        }
    }
}

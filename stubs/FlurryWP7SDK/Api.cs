// Stands in for the Flurry analytics SDK (FlurryWP7SDK.Api): nothing is recorded or sent.
using System.Collections.Generic;
using FlurryWP7SDK.Models;

namespace FlurryWP7SDK
{
    public static class Api
    {
        public static void StartSession(string apiKey)
        {
        }

        public static void SetVersion(string version)
        {
        }

        public static void SetSessionContinueSeconds(int seconds)
        {
        }

        public static void LogEvent(string eventName, List<Parameter> parameters)
        {
        }
    }
}

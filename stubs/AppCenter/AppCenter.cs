// Stands in for Microsoft.AppCenter's AppCenter, Analytics and Crashes: nothing is sent; events and crashes go to the trace listeners.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        internal static bool Started;

        public static void Start(string appSecret, params Type[] services)
        {
            Started = true;
            if (services.Contains(typeof(Crashes.Crashes)))
            {
                AppDomain.CurrentDomain.UnhandledException += (s, e) => Trace.WriteLine("AppCenter crash: " + e.ExceptionObject);
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Properties are dropped, and any Start counts, even without Analytics, which the real
        /// TrackEvent requires.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (AppCenter.Started)
            {
                Trace.WriteLine("AppCenter event: " + name);
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}

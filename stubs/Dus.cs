// Stand-in for the controller's tracing and assertion library (Ixvera.Proglibs.Dus).
// Traces go to System.Diagnostics.Trace; a failed assertion and Fatal throw with their
// message, which ends the plug-in as a fatal error does on the controller.
using System;
using System.Diagnostics;

namespace Ixvera.Proglibs.Dus
{
    public static class Dus
    {
        public static void Trace1(string message) { Trace.WriteLine(message, "Trace1"); }

        public static void Trace2(string message) { Trace.WriteLine(message, "Trace2"); }

        public static void Assert(bool condition) { Assert(condition, "Assertion failed"); }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
                Fatal(message);
        }

        public static void Fatal(string message) { throw new InvalidOperationException(message); }
    }
}

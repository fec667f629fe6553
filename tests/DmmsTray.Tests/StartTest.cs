/*
 * Checks that startup reports every persisted tray and traces its capacity, and that shutdown
 * clears the registered server.
 */
using System.Diagnostics;
using System.Linq;
using System.Text;
using Ixvera.IFace.Dmmitray;
using Xunit;

namespace DmmsTray.Tests
{
    public class StartTest
    {
        /// <summary>
        /// Collects trace output so the test can search it.
        /// </summary>
        private sealed class TraceText : TraceListener
        {
            public readonly StringBuilder Text = new StringBuilder();
            public override void Write(string message) { Text.Append(message); }
            public override void WriteLine(string message) { Text.AppendLine(message); }
        }

        [Fact]
        public void StartReportsEveryPersistedTrayWithItsCapacityAndShutdownUnregisters()
        {
            var traces = new TraceText();
            // The listener is added before PluginRun starts so that startup traces are captured.
            Trace.Listeners.Add(traces);
            try
            {
                using (var run = new PluginRun())
                {
                    Assert.Equal(new[] { 1, 2, 3, 91 }, run.Client.Trays.Keys.OrderBy(id => id));
                    foreach ((int tray, int capacity) in new[] { (1, 500), (2, 1000), (3, 250), (91, 600) })
                    {
                        Assert.Contains("Capacity for tray " + tray + ": " + capacity, traces.Text.ToString());
                        Assert.Contains("Added tray " + tray, traces.Text.ToString());
                    }

                    // Shutdown is called directly so the server can be checked. Dispose then skips
                    // it because mModule is null.
                    run.Shutdown();
                    Assert.Null(ServerConnector.Server);
                }
            }
            finally
            {
                // The finally block removes the listener even when an assertion fails.
                Trace.Listeners.Remove(traces);
            }
        }
    }
}

/*
 * Checks that each error report is stamped with the time of its own write, close to the current
 * clock.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using TerminalManager.API;
using Xunit;
using static TerminalManager.Tests.TestEnvironment;

namespace TerminalManager.Tests
{
    public class ErrorReporterTests
    {
        public ErrorReporterTests()
        {
            Prepare();
        }

        [Fact]
        public void ErrorReportsCarryTheTimeTheyAreWritten()
        {
            ErrorReporter.Instance.WriteErrorReport("A0005", "first", "7 34 5 1 3", "5-34-1-POS");
            // Waiting just over a second puts the two writes in different seconds of the
            // yyyy-MM-dd HH:mm:ss stamp.
            Thread.Sleep(1100);
            ErrorReporter.Instance.WriteErrorReport("A0005", "second", "7 34 5 1 3", "5-34-1-POS");

            // Only the last two lines are compared, since other tests in the same run may already
            // have written to this file.
            var times = Reports("5-34-1-POS", "errors").Select(json => (string)JObject.Parse(json)["datetime"]).ToArray();
            Assert.NotEqual(times[times.Length - 2], times[times.Length - 1]);
            var written = DateTime.ParseExact(times[times.Length - 1], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.True(Math.Abs((DateTime.Now - written).TotalMinutes) < 1);
        }
    }
}

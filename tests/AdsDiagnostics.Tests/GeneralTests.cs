/*
 * Checks that LoggerManager.GetLogger, called at the same moment from two long-running threads,
 * gives both threads the same logger for each of 2000 new names.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quavono.Logging;
using Xunit;

namespace AdsDiagnostics.Tests
{
    public class GeneralTests
    {
        [Fact]
        public async Task TwoThreadsAskingForTheSameNewLoggersAtOnceGetOneLoggerPerName()
        {
            TestEnvironment.Prepare();
            // Neither thread starts asking until both have reached SignalAndWait, so their
            // requests for the same names overlap.
            var start = new Barrier(2);
            Func<ILogger[]> ask = () =>
            {
                start.SignalAndWait();
                return Enumerable.Range(0, 2000).Select(i => LoggerManager.GetLogger("concurrent" + i)).ToArray();
            };
            var loggers = await Task.WhenAll(Task.Factory.StartNew(ask, TaskCreationOptions.LongRunning),
                Task.Factory.StartNew(ask, TaskCreationOptions.LongRunning));

            // The two arrays are compared element by element, so each name must yield an equal
            // logger on both threads.
            Assert.Equal(loggers[0], loggers[1]);
        }
    }
}

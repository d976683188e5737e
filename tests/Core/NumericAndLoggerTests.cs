/*
 * Checks the numeric ring buffer's mean past its capacity and that a logged warning with its
 * exception reaches the log file.
 */
using System;
using System.IO;
using EvteRex.Numeric;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.Core
{
    public class NumericAndLoggerTests
    {
        [Fact]
        public void CircularBufferMeanCountsOnlyTheNewestValuesPastItsCapacity()
        {
            // With capacity 3, adding 100, 1, 2 and 3 pushes 100 out, so the mean is (1 + 2 + 3) /
            // 3 = 2, compared to 10 decimal places.
            var buffer = new NumericCircularBuffer<double>(3);
            foreach (var value in new[] { 100.0, 1.0, 2.0, 3.0 })
            {
                buffer.Add(value);
            }
            Assert.Equal(2.0, buffer.GetMeanValue(), 10);
        }

        [Fact]
        public void WarningWithItsExceptionLandsInTheLogFile()
        {
            var log = LogProvider.GetLogger().GetService<ILog<NumericAndLoggerTests>>();
            var marker = Guid.NewGuid().ToString();
            log.Warning("warning " + marker, new InvalidOperationException("broken " + marker));
            // The marker is a fresh Guid, so the one line found is this warning's; its level tag,
            // category and exception must all be on it.
            var line = Array.Find(File.ReadAllLines(LogProvider.LogFilePath), l => l.Contains("warning " + marker));
            Assert.NotNull(line);
            Assert.Contains("[WRN]", line);
            Assert.Contains("NumericAndLoggerTests", line);
            Assert.Contains("InvalidOperationException: broken " + marker, line);
        }
    }
}

/*
 * Checks MonitorManager's status rules and per-monitor result history, and the Configuration
 * settings reader. The status and history tests build their histories directly rather than
 * fetching them from the API. The settings test rewrites WelriZa.config beside the test binaries,
 * then restores it and clears the cached settings so other tests read the original file.
 */
using System;
using System.IO;
using System.Linq;
using Welriza.PRINETRA.Business.Managers;
using Welriza.PRINETRA.Entities;
using Welriza.PRINETRA.Entities.Models;
using Welriza.PRINETRA.Helpers;
using Xunit;

namespace Welriza.PRINETRA.Tests
{
    [Collection("Api")]
    public class RuleTests
    {
        /// <summary>
        /// With threshold 500, six equal readings of 400 give SeemsNotFunctional while five give
        /// OnTime. Start is out of date at 31 minutes, Natt 1h turns out of date between 110 and
        /// 130 minutes, and Natt 24h between 47 and 49 hours. An unavailable result is
        /// FailedChecking, and a reading of 501 gives Poor while 500 stays on time.
        /// </summary>
        [Theory]
        [InlineData("Start", 500, true, 5, new[] { 400, 400, 400, 400, 400, 400 }, MonitorStatus.SeemsNotFunctional)]
        [InlineData("Start", 500, true, 5, new[] { 400, 400, 400, 400, 400 }, MonitorStatus.OnTime)]
        [InlineData("Start", 500, true, 31, new[] { 400 }, MonitorStatus.OutOfDate)]
        [InlineData("Natt 1h", 500, true, 110, new[] { 400 }, MonitorStatus.OnTime)]
        [InlineData("Natt 1h", 500, true, 130, new[] { 400 }, MonitorStatus.OutOfDate)]
        [InlineData("Natt 24h", 500, true, 47 * 60, new[] { 400 }, MonitorStatus.OnTime)]
        [InlineData("Natt 24h", 500, true, 49 * 60, new[] { 400 }, MonitorStatus.OutOfDate)]
        [InlineData("Start", 500, false, 5, new[] { 400 }, MonitorStatus.FailedChecking)]
        [InlineData("Start", 500, true, 5, new[] { 400, 501 }, MonitorStatus.Poor)]
        [InlineData("Start", 500, true, 5, new[] { 400, 500 }, MonitorStatus.OnTime)]
        public void StatusRules(string name, int threshold, bool available, int ageMinutes, int[] responseTimes,
            MonitorStatus expected)
        {
            // The history is filled by hand, with the id queue and the measurement dictionary kept
            // in step.
            var history = new MonitorAndResultHistory(new Monitor { name = name, threshold = threshold });
            for (var id = 0; id < responseTimes.Length; id++)
            {
                history.MeasurementsIds.Enqueue(id);
                history.Measurements.Add(id, new Measurement
                {
                    Id = id,
                    ResponseTime = responseTimes[id],
                    Availability = available,
                    Completed = DateTime.Now.AddMinutes(-ageMinutes)
                });
            }

            Assert.Equal(expected, MonitorManager.GetStatus(history));
        }

        [Fact]
        public void HistoryKeepsSixDropsTheOldestAndIgnoresRepeatsAndUnknownMonitors()
        {
            MonitorManager.MonitorAndResultHistoryDictionary[900] = new MonitorAndResultHistory(new Monitor { id = 900 });
            for (var id = 1; id <= 7; id++)
            {
                // Seven results into a history that holds six push out id 1, the oldest.
                MonitorManager.AddMonitorValueToHistory(900, new Measurement { Id = id, ResponseTime = id });
            }
            // A repeated id is ignored rather than replacing the stored result, so id 7 keeps
            // response time 7.
            MonitorManager.AddMonitorValueToHistory(900, new Measurement { Id = 7, ResponseTime = 99 });
            // Monitor 901 has no history entry, so its result is dropped and no entry is created.
            MonitorManager.AddMonitorValueToHistory(901, new Measurement { Id = 1 });

            var history = MonitorManager.MonitorAndResultHistoryDictionary[900];
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, history.MeasurementsIds);
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, history.Measurements.Keys.OrderBy(id => id));
            Assert.Equal(7, history.Measurements[7].ResponseTime);
            Assert.False(MonitorManager.MonitorAndResultHistoryDictionary.ContainsKey(901));
        }

        [Fact]
        public void SettingsFallBackThrowOnRequestReadBackWhatIsSavedAndSkipComments()
        {
            var configuration = Configuration.Instance;
            Assert.Equal("standard", configuration.GetSetting("saknas", "standard"));
            Assert.Null(configuration.GetSetting("saknas", false));
            // A missing key returns the given fallback; with false it gives null, and with true it
            // throws.
            Assert.Throws<Exception>(() => configuration.GetSetting("saknas", true));

            var path = Path.Combine(AppContext.BaseDirectory, "WelriZa.config");
            var original = File.ReadAllText(path);
            try
            {
                Assert.True(configuration.SaveAppSetting("monitorOffsetMinutes", "45"));
                // Saving writes the file, but the loaded settings are cached, so the old 30 is
                // read until ClearConfig forces a reload.
                Assert.Equal("30", configuration.GetSetting("monitorOffsetMinutes", true));
                configuration.ClearConfig();
                Assert.Equal("45", configuration.GetSetting("monitorOffsetMinutes", true));

                // Comment nodes inside appSettings and inside a custom section must be skipped.
                // The rum section is read into GenericSettings by section name, then key
                // attribute, then attribute name.
                File.WriteAllText(path, original.Replace("<appSettings>", "<appSettings><!-- kommentar -->")
                    .Replace("</configuration>", "<rum type=\"generic\"><!-- kommentar --><room key=\"1\" roomNumber=\"A1001\" /></rum></configuration>"));
                configuration.ClearConfig();
                Assert.Equal("30", configuration.GetSetting("monitorOffsetMinutes", true));
                Assert.Equal("A1001", configuration.GenericSettings["rum"]["1"]["roomNumber"]);
            }
            finally
            {
                // Restoring the file and clearing the cache in finally leaves the original
                // settings for every later test.
                File.WriteAllText(path, original);
                configuration.ClearConfig();
            }
        }
    }
}

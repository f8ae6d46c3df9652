/*
 * Polls the service for all monitors and turns each into a display-ready row with a status, icon
 * path, name and response-time text. A static dictionary keyed by monitor id keeps a rolling
 * history of at most six measurements per monitor across calls. GetMonitors creates and feeds that
 * history before GetStatus reads it, so a status depends on how many polls have brought new
 * results. Measurement and user-monitor lookups pass the service response through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Welriza.PRINETRA.Business.Helpers;
using Welriza.PRINETRA.Entities;
using Welriza.PRINETRA.Entities.Models;
using Welriza.PRINETRA.Entities.Response;
using Welriza.PRINETRA.Helpers;

namespace Welriza.PRINETRA.Business.Managers
{
    public class MonitorManager
    {
        //Monitor apis
        public static Dictionary<int, MonitorAndResultHistory> MonitorAndResultHistoryDictionary
            = new Dictionary<int, MonitorAndResultHistory>();
        public static Dictionary<MonitorStatus, string> statusToImage = new Dictionary<MonitorStatus, string>
        {
          { MonitorStatus.NotChecked, "black.png" },
          { MonitorStatus.FailedChecking, "red.png" },
          { MonitorStatus.OnTime, "green.png" },
          { MonitorStatus.OutOfDate, "grey.png" },
          { MonitorStatus.Poor, "yellow.png" },
          { MonitorStatus.SeemsNotFunctional, "blue.png" },
        };
        /// <summary>
        /// Serves both as the history size cap and as the minimum count of measurements before
        /// GetStatus can treat a monitor as stable.
        /// </summary>
        public const int HistoryValuesLimit = 6;
        public static Task<GenericResponse<List<Monitor>>> GetMonitorsAsync()
        {
            return Task.Run(() => 
            {
                return GetMonitors();
            });
        }
        public static GenericResponse<List<Monitor>> GetMonitors()
        {
            // Uses the token stored by AuthenticationManager; a failed call skips all per-monitor
            // processing.
            var response = ServiceCaller.CallService<List<Monitor>>("monitors/all", null, HttpMethod.Get, UserAccount.AccessToken);
            if (response.IsSuccess)
            {
                // Walks backwards so RemoveAt does not shift an unvisited monitor into the current
                // index.
                for (int i = response.Data.Count - 1; i >= 0; i--)
                {
                    var monitor = response.Data[i];
                    // A monitor with an empty results list, or a null first entry, is dropped.
                    if (monitor.results.FirstOrDefault() == null)
                    {
                        response.Data.RemoveAt(i);
                        continue;
                    }
                    // History is created on first sight and never removed here, so it outlives the
                    // returned list.
                    if (!MonitorAndResultHistoryDictionary.ContainsKey(monitor.id))
                        MonitorAndResultHistoryDictionary.Add(monitor.id, new MonitorAndResultHistory(monitor));
                    // results[0] is taken as the newest result; an id already in history is
                    // ignored, so polls that return the same result add nothing.
                    AddMonitorValueToHistory(monitor.id, new Measurement(monitor.results[0]));
                    if (monitor.threshold == 0)
                        monitor.threshold = 3000; //sätt tröskelvärdet till 3s om inget är angivet
                    monitor.monitorStatus = GetStatus(MonitorAndResultHistoryDictionary[monitor.id]);
                    monitor.imagePath = StringUtils.GetImagePath(monitor.monitorStatus, "16");
                    if (!string.IsNullOrWhiteSpace(monitor.readableName))
                    {
                        monitor.name = monitor.readableName;
                    }
                    // Text such as 250 ms, built from the response time and the unit's Value.
                    monitor.totalResponseTime = monitor.results[0].responseTime + " " + monitor.unitEntity.Value;
                    // For a failed check the service message replaces the time text and
                    // ShowMessage is set.
                    if (monitor.monitorStatus == MonitorStatus.FailedChecking)
                    {
                        monitor.ShowMessage = true;
                        monitor.totalResponseTime = monitor.results[0].message;
                    }
                    else
                    {
                        monitor.ShowMessage = false;
                    }
                }
            }
            // Sorting also runs when a failed call still returned data, and it uses the name after
            // the readableName substitution.
            if (response.Data != null)
                response.Data = response.Data.OrderBy(x => x.name).ToList();
            return response;
        }
        /// <summary>
        /// Checks response time history to define if response time is stable
        /// </summary>
        public static MonitorStatus GetStatus(MonitorAndResultHistory monitorAndResultHistory)
        {
            // The newest measurement is the last id enqueued; an empty history throws here.
            var measurement = monitorAndResultHistory.Measurements[monitorAndResultHistory.MeasurementsIds.Last()];
            bool responseTimeIsStable = true;
            var measurementIds = monitorAndResultHistory.Measurements.Keys.ToList();
            // Fewer than six measurements never count as stable. With six, every neighbouring pair
            // must have an equal ResponseTime: six readings of 250 give SeemsNotFunctional, and a
            // single 251 breaks the run.
            if (monitorAndResultHistory.Measurements.Count < HistoryValuesLimit)
            {
                responseTimeIsStable = false;
            }
            else
            {
                for (int i = 0; i < monitorAndResultHistory.Measurements.Count - 1; i++)
                {
                    if (monitorAndResultHistory.Measurements[measurementIds[i]].ResponseTime 
                        != monitorAndResultHistory.Measurements[measurementIds[i + 1]].ResponseTime)
                    {
                        responseTimeIsStable = false;
                        break;
                    }
                }
            }
            // Checks run in a fixed order and the first match wins: stable, out of date,
            // unavailable, slower than threshold, then on time.
            if(responseTimeIsStable)
            {
                return MonitorStatus.SeemsNotFunctional;
            }
            // The allowed age depends on the name suffix, compared case-insensitively. A 24h
            // suffix allows 48 hours, a 1h suffix allows 2 hours, and other names allow
            // monitorOffsetMinutes. For example, a 1h monitor completed at 10:00 is out of date
            // just after 12:00. int.Parse throws if that setting is missing or not a number.
            if (monitorAndResultHistory.Monitor.name.ToLower().EndsWith("24h"))
            {
                if (measurement.Completed.AddHours(48) < DateTime.Now)
                {
                    return MonitorStatus.OutOfDate;
                }
            }
            else if (monitorAndResultHistory.Monitor.name.ToLower().EndsWith("1h"))
            {
                if (measurement.Completed.AddHours(2) < DateTime.Now)
                {
                    return MonitorStatus.OutOfDate;
                }
            }
            else if (measurement.Completed.AddMinutes(
                int.Parse(Configuration.Instance.GetSetting("monitorOffsetMinutes"))) < DateTime.Now)
            {
                return MonitorStatus.OutOfDate;
            }
            if (!measurement.Availability)
            {
                return MonitorStatus.FailedChecking;
            }
            // The comparison is strictly greater: with a threshold of 3000, a value of 3000 is
            // OnTime and 3001 is Poor.
            if (measurement.ResponseTime > monitorAndResultHistory.Monitor.threshold)
            {
                return MonitorStatus.Poor;
            }
            else
            {
                return MonitorStatus.OnTime;
            }
        }
        /// <summary>
        /// Saves history of response times
        /// </summary>
        public static void AddMonitorValueToHistory(int monitorId, Measurement measurement)
        {
            // Unknown monitor ids are ignored, so the history entry must be created first.
            if (!MonitorAndResultHistoryDictionary.ContainsKey(monitorId)) return;
            var monitorResultHistory = MonitorAndResultHistoryDictionary[monitorId];
            // Skipping repeated ids keeps the queue and the dictionary holding the same ids.
            if (monitorResultHistory.Measurements.ContainsKey(measurement.Id)) return;
            // At the cap, the oldest id leaves both collections before the new one enters, so a
            // seventh measurement drops the first.
            if (monitorResultHistory.Measurements.Count >= HistoryValuesLimit)
            {
                var oldId = monitorResultHistory.MeasurementsIds.Dequeue();
                monitorResultHistory.Measurements.Remove(oldId);
            }
            monitorResultHistory.MeasurementsIds.Enqueue(measurement.Id);
            monitorResultHistory.Measurements.Add(measurement.Id, measurement);
        }
        /// <summary>
        /// Returns the raw response; limit is sent as given and defaults to 5.
        /// </summary>
        public static GenericResponse<List<Measurement>> GetMeasurements(int monitorId, int limit = 5)
        {
            return
                ServiceCaller.CallService<List<Measurement>>(
                    $"results?monitorid={monitorId}&limit={limit}", null, HttpMethod.Get, UserAccount.AccessToken);
        }

        //Usermonitor apis
        public static GenericResponse<List<UserMonitor>> GetUserMonitors()
        {
            return
                ServiceCaller.CallService<List<UserMonitor>>(
                    "usermonitors/all", null, HttpMethod.Get, UserAccount.AccessToken);
        }
    }
}

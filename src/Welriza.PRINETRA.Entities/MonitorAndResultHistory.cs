/*
 * Wraps a monitor with a measurement dictionary and an int queue. The constructor creates both
 * empty, so neither starts null, and it stores the monitor as given.
 */
using Welriza.PRINETRA.Entities.Models;
using System.Collections.Generic;

namespace Welriza.PRINETRA.Entities
{
    public class MonitorAndResultHistory
    {
        public MonitorAndResultHistory(Monitor monitor)
        {
            Monitor = monitor;
            Measurements = new Dictionary<int, Measurement>();
            MeasurementsIds = new Queue<int>();
        }

        public Monitor Monitor { get; set; }
        public Dictionary<int, Measurement> Measurements { get; set; }
        public Queue<int> MeasurementsIds { get; set; }


    }
}

/*
 * Copies a Result into a measurement record and parses its completed text into a DateTime.
 */
using System;

namespace Welriza.PRINETRA.Entities.Models
{
    public class Measurement
    {
        public Measurement()
        {

        }

        public Measurement(Result result)
        {
            Id = result.id;
            Availability = result.availability;
            // Throws if completed is null or is not a date that the current culture can parse.
            Completed = DateTime.Parse(result.completed);
            Message = result.message;
            ResponseTime = result.responseTime;
        }

        public int Id { get; set; }
        public DateTime Completed { get; set; }
        public string Message { get; set; }
        public int ResponseTime { get; set; }
        public bool Availability { get; set; }

    }
}

/*
 * Holds a raw check result with its timestamps kept as text, plus a step record that gives its
 * response time both as a number and as a string.
 */
namespace Welriza.PRINETRA.Entities.Models
{
    public class Result
    {
        public int id { get; set; }

        public bool availability { get; set; }

        public int responseTime { get; set; }

        public string created { get; set; }

        /// <summary>
        /// Measurement parses this value with DateTime.Parse.
        /// </summary>
        public string completed { get; set; }

        public string message { get; set; }

        public Result()
        {

        }
    }

    public class Step
    {
        public int id { get; set; }

        public string name { get; set; }

        public bool correct { get; set; }

        public int responseTime { get; set; }

        public string responseTimeStr { get; set; }
    }
}

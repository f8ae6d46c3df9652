/*
 * Wraps a single tag string as a standalone model.
 */
namespace Welriza.PRINETRA.Entities.Models
{
	public class MonitorTag
	{
		public string Tag { get; set; }
	}
}

/*
 * Pairs a monitor's id, URL and name with a nested user record that holds account details and a
 * push flag.
 */
using Newtonsoft.Json;

namespace Welriza.PRINETRA.Entities.Models
{
	public class UserMonitor
	{
		public int Id { get; set; }
		public string Url { get; set; }
		public string Name { get; set; }
		public UserMonitorUser User { get; set; }	

	}


	public class UserMonitorUser
	{
		public int Id { get; set; }
		public string Email { get; set; }
		public string Organization { get; set; }
		public bool Admin { get; set; }
		/// <summary>
		/// Created is stored as a long, not as a DateTime.
		/// </summary>
		public long Created { get; set; }
		public string Username { get; set; }


		public bool PushEnabled { get; set; }	
	}
}

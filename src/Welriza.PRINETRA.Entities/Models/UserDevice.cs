/*
 * Carries a device type id with a current and a previous push id.
 */
namespace Welriza.PRINETRA.Entities.Models
{
	public class UserDevice
	{
		public int DeviceTypeId { get; set; }
		public string DevicePushId { get; set; }
		public string oldPushId { get; set; }
	}
}

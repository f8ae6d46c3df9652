/*
 * Holds the service base address, read once from the apiURL setting; it is null if that setting is
 * absent.
 */
using Welriza.PRINETRA.Helpers;

namespace Welriza.PRINETRA.Business.Helpers
{
    public static class Constants
    {
        public static string API_URL = Configuration.Instance.GetSetting("apiURL");
    }
}

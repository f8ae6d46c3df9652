/*
 * Builds the path of a status icon file in the Images folder of the application base directory,
 * optionally inside a subfolder.
 */
using System.IO;
using Welriza.PRINETRA.Business.Managers;
using Welriza.PRINETRA.Entities.Models;

namespace Welriza.PRINETRA.Business.Helpers
{
    public class StringUtils
    {
        public static string GetImagePath(MonitorStatus status, string subDir = null)
        {
            var path = System.AppDomain.CurrentDomain.BaseDirectory + "Images";
            if (!string.IsNullOrWhiteSpace(subDir))
            {
                path = Path.Combine(path, subDir);
            }
            // A status without an entry in statusToImage throws KeyNotFoundException here.
            return Path.Combine(path, MonitorManager.statusToImage[status]);
        }
    }
}
